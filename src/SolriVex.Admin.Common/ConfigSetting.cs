/*
 * A key-value configuration entry with an encryption flag and a type string; the constructor only
 * copies its four arguments into settable properties.
 */
namespace SolriVex.Admin.Common
{
    public class ConfigSetting
    {
        public ConfigSetting(string key, string value, bool isEncrypted, string type)
        {
            this.Key = key;
            this.Value = value;
            this.IsEncrypted = isEncrypted;
            this.Type = type;
        }

        public string Key { get; set; }

        public string Value { get; set; }

        public bool IsEncrypted { get; set; }

        public string Type { get; set; }
    }
}
