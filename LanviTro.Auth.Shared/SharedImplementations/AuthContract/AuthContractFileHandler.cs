/*
 * Provides two file-handler implementations: one built from config-folder settings and a logger,
 * and a parameterless one for tests.
 */
using PelveTix.Auth.Contract.Files;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthContract
{
    public class AuthContractFileHandler : IAuthContractFileHandler
    {
        public AuthContractFileHandler(ConfigFolderFileHandlerSettings settings, IAuthContractLogger logger)
        {
        }
    }

    public class TestAuthContractFileHandler : IAuthContractFileHandler
    {
    }
}
