/*
 * Groups config folder file handler settings, a config converter and a config handler as settable
 * properties, each null until assigned.
 */
using PelveTix.Auth.Contract.ConfigEntities;
using PelveTix.Auth.Contract.Files;

namespace LanviTro.Auth.Client.Web.Code.Tests
{
    public class ACC_Other_Test
    {
        public ConfigFolderFileHandlerSettings ConfigFolderFileHandlerSettings { get; set; }
        public ConfigConverter ConfigConverter { get; set; }
        public ConfigHandler ConfigHandler { get; set; }
        public ACC_Other_Test()
        {
        }
    }
}
