/*
 * A document position read as text, whose MakeSafeConversions fills the decimal amounts from the
 * string fields.
 */
using TalroRo.Extensions;

namespace TalroRo.Models.Documents
{
    public class InventoryPositionOnDocumentDAL : InventoryPositionOnDocument
    {
        public string Id { get; set; }
        public string AmountAsString { get; set; }
        public string AmountExpectedAsString { get; set; }

        /// <summary>
        /// Call after the string fields are set; blank or unparseable text overwrites any existing
        /// amount with null.
        /// </summary>
        public void MakeSafeConversions()
        {
            Amount = AmountAsString.SafeConvertToDecimal();
            AmountExpected = AmountExpectedAsString.SafeConvertToDecimal();
        }
    }
}
