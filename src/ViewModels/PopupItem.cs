/*
 * Pairs a value string with a comment string, set by the constructor and changeable afterward.
 */
namespace Dchecker.ViewModels
{
    class PopupItem
    {
        public string Value { get; set; }

        public string Comment { get; set; }

        public PopupItem(string value, string comment)
        {
            Value = value;
            Comment = comment;
        }
    }
}
