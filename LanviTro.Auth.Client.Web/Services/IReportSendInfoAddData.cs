/*
 * Contract for adding report send info from the given parameters.
 */
namespace LanviTro.Auth.Client.Web.Services
{
    public interface IReportSendInfoAddData
    {
        void Add(ReportSendInfoAddParams reportSendInfoAddParams);
    }
}
