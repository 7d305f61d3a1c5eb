/*
 * Entity describing a yacht's dimensions, capacities, type, material IDs and company, with raw
 * hull bytes and its WeightInfo items.
 */
namespace BraraVel
{
    using System.Collections.Generic;
    
    public partial class Yacht
    {
        /// <summary>
        /// The WeightInfo collection starts empty, so a new Yacht can take items before saving and
        /// is not null right after construction.
        /// </summary>
        public Yacht()
        {
            this.WeightInfo = new HashSet<WeightInfo>();
        }
    
        public string Name { get; set; }
        public double Beam { get; set; }
        public double Draught { get; set; }
        public int Mastori { get; set; }
        public int BlockCount { get; set; }
        public int FrameSpacing { get; set; }
        public int DeckNumber { get; set; }
        public string YachtType { get; set; }
        public string HullType { get; set; }
        public int MaxPassengers { get; set; }
        public int MaxCrew { get; set; }
        /// <summary>
        /// Material IDs are plain ints with no navigation property in this class.
        /// </summary>
        public int HullMaterialID { get; set; }
        public int SSMaterialID { get; set; }
        public int ID { get; set; }
        public double LengthWaterline { get; set; }
        public double LengthOverall { get; set; }
        public double Depth { get; set; }
        public double FuelCapacity { get; set; }
        public double GrossTonnage { get; set; }
        public int CompanyID { get; set; }
        /// <summary>
        /// Raw byte array; nothing here interprets its contents.
        /// </summary>
        public byte[] HullData { get; set; }
    
        public virtual ICollection<WeightInfo> WeightInfo { get; set; }
    }
}
