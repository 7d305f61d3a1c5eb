namespace BraraVel
{
    using System;
    
    public partial class Params
    {
        /// <summary>
        /// A named setting of the schedule database, such as doControl and Version.
        /// </summary>
        public int ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
