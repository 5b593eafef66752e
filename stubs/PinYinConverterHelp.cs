// Stand-in for the platform's romanisation library (PinYinParse): hands the text to ICU4N's
// "Han-Latin; Latin-ASCII" transliterator, so Chinese names come out in plain Latin letters.
using System.Collections.Generic;
using ICU4N.Text;

namespace PinYinParse.Plan
{
    public class PinYinResult
    {
        /// <summary>The romanisations of the text, best first.</summary>
        public List<string> TotalPingYin = new List<string>();
    }

    public static class PinYinConverterHelp
    {
        private static readonly Transliterator transliterator = Transliterator.GetInstance("Han-Latin; Latin-ASCII");

        public static PinYinResult GetTotalPingYin(string text)
        {
            PinYinResult result = new PinYinResult();
            lock (transliterator)
            {
                result.TotalPingYin.Add(transliterator.Transliterate(text));
            }
            return result;
        }
    }
}
