/*
 * Lists four religion names as the Religions enum members' ToString text, so each entry is a
 * member name that Enum.Parse can read back.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MIBENIX.Data_Structures
{
	public class Religion
	{
        public static List<string> List = new List<string>() { ((Religions.Islam).ToString()), 
                                                               ((Religions.Hinduism).ToString()),
                                                               ((Religions.Christianity).ToString()),
                                                               ((Religions.Buddhism).ToString()) };
    }
}
