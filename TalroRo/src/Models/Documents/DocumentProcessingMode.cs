/*
 * Settings for one document processing mode: flags for the default mode, terminal list display,
 * amount confirmation and showing the demanded amount, with AllowAdding and AllowOverflow held as
 * integers.
 */
namespace TalroRo.Models.Documents
{
    public class DocumentProcessingMode
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
        public bool ShowOnListInTerminal { get; set; }
        public bool ConfirmAmount { get; set; }
        public int AllowAdding { get; set; }
        public int AllowOverflow { get; set; }
        public bool ShowDemandedAmount { get; set; }

    }
}
