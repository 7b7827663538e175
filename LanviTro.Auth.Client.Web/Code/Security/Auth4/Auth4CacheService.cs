/*
 * Caches membership lookups for GetUser and GetAllUsers in the inherited
 * AuthContractCacheBaseAppService. Each entry is keyed by a method name plus a list of parameter
 * name/value pairs. Each Add_ method and its TryGet_ partner build their pairs with the same
 * private helper, so an entry stored for one set of arguments is found again by a lookup with the
 * same arguments.
 */
using System;
using System.Collections.Generic;
using System.Web.Security;
using PelveTix.Auth.Contract.SharedInterfaces;
using PelveTix.Auth.Contract.Services;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4
{
    public class Auth4CacheService : AuthContractCacheBaseAppService
    {
        public Auth4CacheService(IAuthContractLogger logger, AuthContractCacheSettings cacheSettings, IAuthContractDateTimeProvider dateTimeProvider) : base(logger, cacheSettings, dateTimeProvider)
        {
        }

        //GetUser
        public void Add_GetUser(string username, bool userIsOnline, MembershipUser user)
        {
            // For username "x" and online true, the pairs are ("userName", "x") and
            // ("userIsOnline", "True"); the pair name comes from the helper's parameter name, not
            // from this method's.
            var pms = GetUserParams(username, userIsOnline);
            Add("GetUser", pms, user);
        }

        public MembershipUser TryGet_GetUser(string username, bool userIsOnline)
        {
            var pms = GetUserParams(username, userIsOnline);
            return TryGet<MembershipUser>("GetUser", pms);
        }

        private IEnumerable<Tuple<string, string>> GetUserParams(string userName, bool userIsOnline)
        {
            var pms = new List<Tuple<string, string>>
            {
                new Tuple<string, string>($"{nameof(userName)}", userName ),
                new Tuple<string, string>($"{nameof(userIsOnline)}",  userIsOnline.ToString()),
            };

            return pms;
        }

        //GetAllUsers
        public void Add_GetAllUsers(int pageIndex, int pageSize, MembershipUserCollection users)
        {
            // Page 0 of size 20 is keyed as ("pageIndex", "0") and ("pageSize", "20"), so each
            // page and page size is cached separately.
            var pms = GetAllUsersParams(pageIndex, pageSize);
            Add("GetAllUsers", pms, users);
        }

        public MembershipUserCollection TryGet_GetAllUsers(int pageIndex, int pageSize)
        {
            var pms = GetAllUsersParams(pageIndex, pageSize);
            return TryGet<MembershipUserCollection>("GetAllUsers", pms);
        }

        private IEnumerable<Tuple<string, string>> GetAllUsersParams(int pageIndex, int pageSize)
        {
            var pms = new List<Tuple<string, string>>
            {
                new Tuple<string, string>($"{nameof(pageIndex)}", pageIndex.ToString() ),
                new Tuple<string, string>($"{nameof(pageSize)}",  pageSize.ToString()),
            };

            return pms;
        }

    }
}
