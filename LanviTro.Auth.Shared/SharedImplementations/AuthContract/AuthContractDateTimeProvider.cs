using System;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthContract
{
    public class AuthContractDateTimeProvider : IAuthContractDateTimeProvider
    {
        public DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
        }
    }

    /// <summary>
    /// Test double: the time is whatever the caller set.
    /// </summary>
    public class TestAuthContractDateTimeProvider : IAuthContractDateTimeProvider
    {
        public DateTime UtcNow { get; set; }
    }
}
