using System.Globalization;
using Newtonsoft.Json.Converters;

namespace Client.IssueArea.Converters
{
    /// <summary>
    /// Reads and writes "last activation" in the device's form, dd.MM.yyyy HH:mm:ss.
    /// </summary>
    public class PlatformDateTimeConverter : IsoDateTimeConverter
    {
        public PlatformDateTimeConverter()
        {
            DateTimeFormat = "dd.MM.yyyy HH:mm:ss";
            Culture = CultureInfo.InvariantCulture;
        }
    }
}
