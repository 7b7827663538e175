/*
 * Supplies the names of the user custom fields to synchronize.
 */
using System.Collections.Generic;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4
{
    public interface IAuth4UserCustomFieldsService
    {
        List<string> GetUserCustomFieldsToSync();
    }
}
