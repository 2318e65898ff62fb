using Newtonsoft.Json.Linq;

namespace Calrano
{
    /// <summary>
    /// Data shared by the whole application, filled by GameManager.Start.
    /// </summary>
    public static class GeneralData
    {
        public static BuildModality buildModality;
        public static string        language;
        public static string        region;
        public static string        languageAndRegion;
        public static JObject       localizedString;                    // le stringhe dell'UI, dall'oggetto "Strings" della risorsa GeneralData
    }
}
