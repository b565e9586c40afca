/*
 * Pairs a WPF Page with a hashtag string, which starts empty rather than null.
 */
using System.Windows.Controls;

namespace MIBENIX.Data_Structures
{
    public class HashtagSearchKey
    {
        public Page Page { get; set; }
        public string Hashtag = string.Empty;

        public HashtagSearchKey()
        {
        }
    }
}
