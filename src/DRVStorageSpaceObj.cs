/*
 * Holds figures for one drive as plain auto-properties. Free space at the start, at the end and
 * the amount cleaned are each kept as a float, plus MB and GB float variants. Start and end also
 * have string forms. A drive letter and a description complete the set. Nothing here computes or
 * links these values.
 */
namespace DRVClean
{
    class DRVStorageSpaceObj
    {
        // OBJECT PROPERTIES             
        public float drvFreeSpace_CLEANED { get; set; }
        public float drvFreeSpace_CLEANEDmb { get; set; }
        public float drvFreeSpace_CLEANEDgb { get; set; }
        public string drvFreeSpace_ENDstr { get; set; }
        public string drvFreeSpace_STARTstr { get; set; }
        public float drvFreeSpace_START { get; set; }
        public float drvFreeSpace_STARTmb { get; set; }
        public float drvFreeSpace_STARTgb { get; set; }
        public float drvFreeSpace_END { get; set; }
        public float drvFreeSpace_ENDmb { get; set; }
        public float drvFreeSpace_ENDgb { get; set; }
        public string drvLetter { get; set; }
        public string drvDescription { get; set; }
    }
}
