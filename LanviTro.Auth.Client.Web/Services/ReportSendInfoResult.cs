/*
 * Collects the outcome of SendInfo: the error messages, the built contract, its JSON and the
 * command message. IsSuccess is true only when no error was added, and the other properties stay
 * null after an early return.
 */
using System.Collections.Generic;
using PelveTix.Auth.Client.Models;
using PelveTix.Auth.Client.Models.ReportInfos;

namespace LanviTro.Auth.Client.Web.Services
{
    public class ReportSendInfoResult
    {
        public ReportSendInfoResult()
        {
            Errors = new List<string>();
        }

        public List<string> Errors { get; set; }

        public CommandMessageWebContract CommandMessageWebContract { get; set; }

        public ReportSystemInfoContract ReportSystemInfoContract { get; set; }

        public string ReportSystemInfoContractAsJson { get; set; }

        public bool IsSuccess
        {
            get { return Errors.Count == 0; }
        }
    }
}
