/*
 * Data holder for one menu row: an id, main and sub text, a drawable name, and two boolean flags.
 */
namespace Smart_SMS.HelperClass
{
    public class MenuItem
    {
        public int MenuId { get; set; }
        public string MainMenu { get; set; }
        public string SubMenu { get; set; }
        public string ImageDrawable { get; set; }
        public bool ColorId { get; set; }
        public bool UseColorId { get; set; }
    }
}
