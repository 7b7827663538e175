/*
 * Appends two fixed sample items to a report contract through the callback parameters, one holding
 * boolean settings and one holding string settings.
 */
using System;
using PelveTix.Auth.Client.Models.ReportInfos;

namespace LanviTro.Auth.Client.Web.Services
{
    public class TestReportSendInfoAddData : IReportSendInfoAddData
    {
        /// <summary>
        /// Uses the service overload that takes an id and a display name, and adds each item
        /// straight to the contract's SystemInfoItems, so it must run after the contract exists.
        /// </summary>
        public void Add(ReportSendInfoAddParams reportSendInfoAddParams)
        {
            var itemTestBooleanSettings = reportSendInfoAddParams.ReportSystemInfoService.GetSystemInfoItem("TestBooleanSettings", "Test Boolean Settings", GetConfigurationSettingsBooleanList());

            reportSendInfoAddParams.ReportSystemInfoContract.SystemInfoItems.Add(itemTestBooleanSettings);

            var itemTestStringSettings = reportSendInfoAddParams.ReportSystemInfoService.GetSystemInfoItem("TestStringSettings", "Test String Settings", GetConfigurationSettingsStringList());

            reportSendInfoAddParams.ReportSystemInfoContract.SystemInfoItems.Add(itemTestStringSettings);
        }

        /// <summary>
        /// Returns a new list on each call with two entries, "Settings1" set to true and
        /// "Settings2" set to false.
        /// </summary>
        public SystemConfigurationSettingsBooleanList GetConfigurationSettingsBooleanList()
        {
            var testBooleanSettingsList = new SystemConfigurationSettingsBooleanList()
            {
                Settings = new System.Collections.Generic.Dictionary<string, bool>()
                {
                    { "Settings1", true },
                    { "Settings2", false }
                }
            };

            return testBooleanSettingsList;
        }

        /// <summary>
        /// Returns a new list on each call using the same two keys as the boolean list, mapped to
        /// the strings "test1" and "test2".
        /// </summary>
        public SystemConfigurationSettingsStringList GetConfigurationSettingsStringList()
        {
            var testStringSettingsList = new SystemConfigurationSettingsStringList()
            {
                Settings = new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "Settings1","test1" },
                    { "Settings2","test2" }
                }
            };

            return testStringSettingsList;
        }
    }
}
