/*
 * Data holder for an image file: ids, name, path and caption, integer type and call-type codes, a
 * flag and a selection state.
 */
namespace Smart_SMS.HelperClass
{
    public class ImageClass
    {
        public int Id { get; set; }
        public int FileId { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string ImageCaption { get; set; }
        public int TypeId { get; set; }
        public int Flag { get; set; }
        public bool IsChecked { get; set; }
        public int CallTypeId { get; set; }


    }
}
