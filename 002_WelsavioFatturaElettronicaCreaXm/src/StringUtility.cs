using System.Text.RegularExpressions;

namespace Welsavio.Utility
{
    /// <summary>
    /// Replaces the characters that the FatturaPA text fields do not accept.
    /// </summary>
    public class StringUtility
    {
        // A surrogate pair is one character outside the Basic Multilingual Plane, replaced once.
        private static readonly Regex FuoriBasicLatin = new Regex(@"[\uD800-\uDBFF][\uDC00-\uDFFF]|[^\u0000-\u007F]");
        private static readonly Regex FuoriBasicLatinAndSupplement = new Regex(@"[\uD800-\uDBFF][\uDC00-\uDFFF]|[^\u0000-\u00FF]");

        /// <summary>
        /// Every character outside Basic Latin (U+0000-U+007F) becomes sostituto; null stays null.
        /// </summary>
        public string ReplaceNonBasicLatin(string testo, string sostituto)
        {
            return testo == null ? null : FuoriBasicLatin.Replace(testo, m => sostituto);
        }

        /// <summary>
        /// Every character outside Basic Latin and Latin-1 Supplement (U+0000-U+00FF) becomes
        /// sostituto; null stays null.
        /// </summary>
        public string ReplaceNonBasicLatinAndSupplement(string testo, string sostituto)
        {
            return testo == null ? null : FuoriBasicLatinAndSupplement.Replace(testo, m => sostituto);
        }
    }
}
