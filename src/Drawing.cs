/*
 * A flat drawing record with no navigation properties: Name and NameTr, yacht type, length
 * condition as text, parent name, NameTr and number, its own number, and three independent flags
 * CE, RINA and BV.
 */
namespace BraraVel
{   
    public class Drawing
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string YachtType { get; set; }
        public string LengthCondition { get; set; }
        public string NameTr { get; set; }
        public string ParentName { get; set; }
        public string ParentNameTr { get; set; }
        public int ParentNumber { get; set; }
        public int Number { get; set; }
        public bool CE { get; set; }
        public bool RINA { get; set; }
        public bool BV { get; set; }
    }
}
