/*
 * Gives the contract its version string, taken from the file version that ThisAssembly holds for
 * this assembly.
 */
using PelveTix.Auth.Contract.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthContract
{
    public class AuthContractAssemblyHandler : IAuthContractAssemblyHandler
    {
        public string GetVersion()
        {
            return ThisAssembly.AssemblyFileVersion;
        }
    }
}
