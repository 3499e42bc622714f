using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CaldaRel.Database
{
    /// <summary>
    /// A single comma-separated text table (.csv / .ctbl); every line is one row of Data.
    /// </summary>
    public class IcmDB00
    {
        public List<string[]> Data = new List<string[]>();

        public static IcmDB00 ReadTable(string file)
        {
            return new IcmDB00 { Data = File.ReadAllLines(file).Select(line => line.Split(',')).ToList() };
        }
    }
}
