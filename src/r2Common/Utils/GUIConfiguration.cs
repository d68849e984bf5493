/*
 * Exposes appSettings values through a lazily created single instance. Each property reads
 * ConfigurationManager.AppSettings on every get, so nothing is cached and the two string settings
 * come back as null when missing.
 */
namespace Velneto.RISr2.r2Common.Utils
{
    using System.Configuration;

    /// <summary>
    /// The program's settings, read from the appSettings of its App.config.
    /// </summary>
    public class GUIConfiguration
    {
        static GUIConfiguration instance = null;

        public static GUIConfiguration getInstance()
        {
            if (instance == null)
                instance = new GUIConfiguration();
            return instance;
        }

        public string UseTwain1ForScanning
        {
            get { return ConfigurationManager.AppSettings["UseTwain1ForScanning"]; }
        }

        public string UseOldAtalasoftSettings
        {
            get { return ConfigurationManager.AppSettings["UseOldAtalasoftSettings"]; }
        }

        public bool AtalasoftUse1BitForBandW
        {
            // bool.Parse throws when the key is missing (null) or is not True or False in any
            // letter case; a value of "yes" fails. int.Parse below fails the same way on a missing
            // or non-numeric value.
            get { return bool.Parse(ConfigurationManager.AppSettings["AtalasoftUse1BitForBandW"]); }
        }

        public int AtalasoftPrintScaleMode
        {
            get { return int.Parse(ConfigurationManager.AppSettings["AtalasoftPrintScaleMode"]); }
        }
    }
}
