/*
 * Lets contract code pause through an interface; Sleep blocks the calling thread for the given
 * number of milliseconds.
 */
using System.Threading;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthContract
{
    public class AuthContractThreading : IAuthContractThreading
    {
        public void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
