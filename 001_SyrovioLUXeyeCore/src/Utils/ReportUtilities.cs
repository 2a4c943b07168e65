/*
 * Turns password, device status and commissioning reports into self-contained HTML pages. Each
 * public GetHtmlPage overload picks its device or commissioning source and builds the page in
 * layers: cells are wrapped into rows, rows into tables, tables into a container, and the
 * container into a page with the embedded stylesheet. User-supplied text is escaped by the callers
 * before it reaches these layered helpers, because the helpers insert their arguments as they are.
 * Layout uses div elements shown as CSS tables rather than table elements. Report flags decide
 * which sections appear, and resource strings supply every label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.ViewModels;
using Commissioning = Syrovio.LUXeye.Core.Models.App.Commissioning;

namespace Syrovio.LUXeye.Core.Utils
{
    /// <summary>
    /// All builders take their input as arguments and return strings without keeping state, so they
    /// can be called in any order.
    /// </summary>
    public static class ReportUtilities
    {
        /// <summary>
        /// Extension used by the password report's lambda to build one row from a device's name,
        /// description and user password; the admin variant below differs only in the password it
        /// reads.
        /// </summary>
        private static String GetTableRowUserPassword(this DeviceInfo deviceInfo)
        {
            return GetAdminOrUserPasswordTableRow(deviceInfo.Name, deviceInfo.Description, deviceInfo.UserPassword);
        }

        private static String GetTableRowAdminPassword(this DeviceInfo deviceInfo)
        {
            return GetAdminOrUserPasswordTableRow(deviceInfo.Name, deviceInfo.Description, deviceInfo.AdminPassword);
        }

        /// <summary>
        /// Builds one two-cell row: the escaped name with the description in italics beneath it,
        /// then the password. The password is escaped before it is inserted into the HTML.
        /// </summary>
        private static String GetAdminOrUserPasswordTableRow(String name, String description, String password)
        {
            var deviceDescriptionAndNameRowCellContent = string.Format("<div>{0}</div><div style='font-style:italic'>{1}</div>", Utils.EscapeHtml(name), Utils.EscapeHtml(description));

            // Both cells are built by GetTableRowCell with halfWidth, withStyle and withBorder
            // set, which gives each the class 'tableRowHalfCell ', so the name block and the
            // password share the row 50/50.
            var deviceRowCells = new List<String>
            {
                GetTableRowCell(deviceDescriptionAndNameRowCellContent, true, true, true),
                GetTableRowCell(Utils.EscapeHtml(password), true, true, true)
            };

            var tableRow = GetTableRow(deviceRowCells);

            return tableRow;
        }


        /// <summary>
        /// A null report gives a page with empty title, header and content. Otherwise at most two
        /// sections are emitted, user passwords first and admin passwords second, each a heading
        /// row followed by one row per device.
        /// </summary>
        public static String GetHtmlPage(this PasswordReport passwordReport)
        {
            if (passwordReport == null)
            {
                return GetHtmlPage("", "", "");
            }

            var tables = new List<String>();

            // FromProject takes the devices from the report's project; every other source type
            // uses the report's own device list.
            var listOfDevices = passwordReport.ReportSourceType == ReportSourceType.FromProject
                ? passwordReport.Project.Devices
                : passwordReport.ListOfDevice;

            if (passwordReport.IsUserPasswordIncluded)
            {
                // The list starts with the Device | Password heading row, so it stays first once
                // the device rows are appended.
                var userPasswordTableRows = new List<String>
                {
                    GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.Device, true, true, true),
                        GetTableRowCell(AppResources.Password, true, true, true)
                    })
                };

                // AddRange enumerates the Select once and keeps the devices' order; an empty
                // device list leaves only the heading row, so the table is still drawn.
                userPasswordTableRows.AddRange(listOfDevices.Select(deviceInfo => deviceInfo.GetTableRowUserPassword()));

                var userPasswordTable = String.Format("<div><h2 style ='width:100%;text-align:center;'>{0}</h2>{1}</div>", AppResources.UserPassword, GetTable(userPasswordTableRows, true));
                tables.Add(userPasswordTable);
            }

            if (passwordReport.IsAdminPasswordIncluded)
            {
                var adminPasswordTableRows = new List<String>
                {
                    GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.Device, true, true, true),
                        GetTableRowCell(AppResources.Password, true, true, true)
                    })
                };

                adminPasswordTableRows.AddRange(listOfDevices.Select(deviceInfo => deviceInfo.GetTableRowAdminPassword()));
                var devicesTable = String.Format("<div><h2 style ='width:100%;text-align:center;'>{0}</h2>{1}</div>", AppResources.AdminPassword, GetTable(adminPasswordTableRows, true));
                tables.Add(devicesTable);
            }

            // The project description and street address are joined with a line break.
            var containerDescription = passwordReport.Project != null ? Utils.EscapeHtml(passwordReport.Project.Description) + "<br/>" + Utils.EscapeHtml(passwordReport.Project.StreetAddress) : String.Empty;
            // The project name is escaped here because GetContainer inserts its header and
            // description unescaped; without a project the description is an empty string.
            var container = GetContainer(tables, Utils.EscapeHtml(passwordReport.Project?.Name), containerDescription);

            // The report's own name and description form the page header shown above the project
            // container.
            var header = string.Format("<h1>{0}</h1><h3>{1}</h3>", Utils.EscapeHtml(passwordReport.Name), Utils.EscapeHtml(passwordReport.Description));

            return GetHtmlPage(AppResources.PasswordReport, header, container);
        }

        /// <summary>
        /// Builds the device status page: one list entry per device of the chosen source, each
        /// holding the sections the report's flags switch on. Commissioning dates are not shown,
        /// since addCommissioningDate keeps its default of false.
        /// </summary>
        public static String GetHtmlPage(this DeviceStatusReport deviceStatusReport)
        {
            var listOfDeviceInfos = deviceStatusReport.DeviceStatusReportSourceType == DeviceStatusReportSourceType.FromProject ? deviceStatusReport.Project.Devices : deviceStatusReport.ListOfDevice;
            var deviceAndConfigTables = GetDeviceAndConfigTables(listOfDeviceInfos, deviceStatusReport.ListOfCommissionings, deviceStatusReport.IsAdminPasswordIncluded, deviceStatusReport.IsUserPasswordIncluded, deviceStatusReport.IsDeviceInfoIncluded, deviceStatusReport.IsConfigurationParametersIncluded, deviceStatusReport.IsDeviceNotificationStatusIncluded);
            var header = string.Format("<h1>{0}</h1><h3>{1}</h3>", Utils.EscapeHtml(deviceStatusReport.Name), Utils.EscapeHtml(deviceStatusReport.Description));

            var containerDescription = deviceStatusReport.Project != null ? Utils.EscapeHtml(deviceStatusReport.Project.Description) + "<br/>" + Utils.EscapeHtml(deviceStatusReport.Project.StreetAddress) : String.Empty;
            var container = GetContainer(new List<String> {deviceAndConfigTables}, Utils.EscapeHtml(deviceStatusReport.Project?.Name), containerDescription);

            return GetHtmlPage(AppResources.ReportDeviceStatus, header, container);
        }

        /// <summary>
        /// This page is driven by the report's commissionings rather than its devices: one list
        /// entry per commissioning, in list order, each headed with its Id and time.
        /// </summary>
        public static String GetHtmlPage(this CommissioningReport commissioningReport)
        {
            var listOfDevice = commissioningReport.Project == null ? commissioningReport.ListOfDevice : commissioningReport.Project.Devices;
            var deviceAndConfigTables =


                GetCommissioningsTables(commissioningReport.ListOfCommissionings, commissioningReport.IsAdminPasswordIncluded, commissioningReport.IsUserPasswordIncluded, commissioningReport.IsDeviceInfoIncluded, commissioningReport.IsConfigurationParametersIncluded, commissioningReport.IsDeviceNotificationStatusIncluded);

            var containerDescription = commissioningReport.Project != null ? Utils.EscapeHtml(commissioningReport.Project.Description) + "<br/>" + Utils.EscapeHtml(commissioningReport.Project.StreetAddress) : "";
            var container = GetContainer(new List<String> { deviceAndConfigTables }, Utils.EscapeHtml(commissioningReport.Project?.Name), containerDescription);
            var header = String.Format("<h1>{0}</h1><h3>{1}</h3>", Utils.EscapeHtml(commissioningReport.Name), Utils.EscapeHtml(commissioningReport.Description));

            return GetHtmlPage(AppResources.ReportCommissionings, header, container);
        }


        /// <summary>
        /// Emits a ul element with one li per device. Inside each item the sections keep a fixed
        /// order: device info, notifications, configuration. A null device list yields just
        /// '&lt;div&gt;&lt;ul&gt;&lt;/ul&gt;&lt;/div&gt;'.
        /// </summary>
        private static String GetDeviceAndConfigTables(List<DeviceInfo> deviceInfos, List<Commissioning> commissionings, Boolean withAdminPwd, Boolean withUserPwd, Boolean withDeviceInfo, Boolean withConfiguration, Boolean withDeviceNotificationStatus, Boolean addCommissioningDate = false)
        {
            var combinedGroupHtmlPage = "<div><ul>";

            if (deviceInfos != null)
            {
                foreach (var deviceInfo in deviceInfos)
                {
                    var deviceAndConfigTables = new List<String>();

                    if (withDeviceInfo)
                    {
                        var deviceInfoTableRows = GetDeviceInfoTableRows(deviceInfo, withAdminPwd, withUserPwd);
                        var deviceInfoTable = string.Format("<div><h3 style ='width:100%;text-align:center;'>{0}</h3>{1}</div>", Utils.EscapeHtml(AppResources.DeviceInfo), GetTable(deviceInfoTableRows, true));
                        deviceAndConfigTables.Add(deviceInfoTable);
                    }

                    // Notifications are gathered from every commissioning of this device, newest
                    // first by LastModified, so a message raised in several commissionings appears
                    // once per commissioning. When none are collected, no notification section is
                    // added.
                    if (withDeviceNotificationStatus && commissionings != null)
                    {
                        var deviceCommissionings = commissionings.Where(d => d.DeviceInfo.Id == deviceInfo.Id).ToList().OrderByDescending(c => c.LastModified);

                        var notifications = new List<String>();
                        foreach (var commissioning in deviceCommissionings)
                        {
                            var errors = GetErrorStrings(commissioning.DeviceErrors);
                            notifications.AddRange(errors);

                            if (commissioning.PresentationMode)
                            {
                                notifications.Add(AppResources.NotificationPresentationModeMessage);
                            }
                            if (commissioning.IsInPirTestMode)
                            {
                                notifications.Add(AppResources.MotionDetectionTestActive);
                            }
                        }

                        if (notifications.Count > 0)
                        {
                            deviceAndConfigTables.Add(GetNotificationsTable(notifications));
                        }
                    }


                    var commissioningDateHeader = "";

                    if (withConfiguration && commissionings != null)
                    {
                        // The newest commissioning whose device Id matches supplies the
                        // configuration. If no commissioning matches, the null-conditional read
                        // below leaves the configuration null and no configuration table is added.
                        var commissioning = commissionings.Where(c => c.DeviceInfo.Id == deviceInfo.Id).OrderByDescending(c => c.LastModified).FirstOrDefault();
                        // Filled only when addCommissioningDate is set; otherwise the h2 of the
                        // list item below stays empty.
                        commissioningDateHeader = addCommissioningDate ? AppResources.Commissioning + " " + commissioning.Id + " " + commissioning.LastModified : "";
                        var configuration = commissioning?.Configuration;
                        if (configuration != null)
                        {
                            deviceAndConfigTables.Add(GetConfigurationTable(configuration));
                        }
                    }

                    // Concatenates the sections in the order they were added.
                    var deviceAndConfigurationTable = deviceAndConfigTables.Aggregate("", (current, table) => current + table);

                    // When the device info table is left out, the escaped device name is added to
                    // the item's heading so the entry still says which device it covers, e.g.
                    // 'Device (Hall 2) '; with the table present the heading is only the label.
                    var groupHtmlPage = string.Format("<li><h2>{0}</h2><h3>{1}</h3><div>{2}</div></li>", commissioningDateHeader, !withDeviceInfo ? AppResources.Device + " ("+ Utils.EscapeHtml(deviceInfo.Name) + ") " : AppResources.Device, deviceAndConfigurationTable);
                    combinedGroupHtmlPage += groupHtmlPage;
                }
            }

            combinedGroupHtmlPage += "</ul></div>";

            return combinedGroupHtmlPage;
        }

        /// <summary>
        /// Same layout as GetDeviceAndConfigTables, but each li stands for one commissioning and
        /// reads device, errors and configuration from that commissioning alone, so nothing is
        /// grouped, filtered or sorted here.
        /// </summary>
        private static String GetCommissioningsTables(List<Commissioning> commissionings, Boolean withAdminPwd, Boolean withUserPwd, Boolean withDeviceInfo, Boolean withConfiguration, Boolean withDeviceNotificationStatus, Boolean addCommissioningDate = false)
        {
            var combinedGroupHtmlPage = "<div><ul>";

            if (commissionings != null)
            {
                foreach (var commissioning in commissionings)
                {
                    var deviceAndConfigTables = new List<String>();
                    
                    if (withDeviceInfo)
                    {
                        var deviceInfoTableRows = GetDeviceInfoTableRows(commissioning.DeviceInfo, withAdminPwd, withUserPwd);
                        var deviceInfoTable = string.Format("<div><h3 style ='width:100%;text-align:center;'>{0}</h3>{1}</div>", Utils.EscapeHtml(AppResources.DeviceInfo), GetTable(deviceInfoTableRows, true));
                        deviceAndConfigTables.Add(deviceInfoTable);
                    }

                    // Notifications come from this commissioning only, in the order decoded error
                    // bits, presentation mode, then PIR test mode.
                    if (withDeviceNotificationStatus)
                    {
                        var notifications = new List<String>();

                        if (commissioning != null)
                        {
                            var errors = GetErrorStrings(commissioning.DeviceErrors);
                            notifications.AddRange(errors);

                            if (commissioning.PresentationMode)
                            {
                                notifications.Add(AppResources.NotificationPresentationModeMessage);
                            }

                            if (commissioning.IsInPirTestMode)
                            {
                                notifications.Add(AppResources.MotionDetectionTestActive);
                            }
                        }

                        if (notifications.Count > 0)
                        {
                            deviceAndConfigTables.Add(GetNotificationsTable(notifications));
                        }
                    }

                    var commissioningDateHeader = "";

                    if (withConfiguration)
                    {
                        // Empty unless addCommissioningDate is set; the caller in this file leaves
                        // it false, and the li heading below already shows Id and date.
                        commissioningDateHeader = addCommissioningDate ? AppResources.Commissioning + " " + commissioning.Id + " " + commissioning.LastModified : string.Empty;

                        var configuration = commissioning?.Configuration;
                        if (configuration != null && withConfiguration)
                        {
                            deviceAndConfigTables.Add(GetConfigurationTable(configuration));
                        }
                    }
                    var deviceAndConfigurationTable = deviceAndConfigTables.Aggregate("", (current, table) => current + table);

                    // ToString("F") uses the current culture's full date and long time pattern, so
                    // the heading text follows the device locale.
                    var groupHtmlPage = string.Format("<li><h2>{0}</h2><h3>{1}</h3><div>{2}</div></li>", commissioningDateHeader, AppResources.Commissioning + " " + commissioning.Id + "     " + commissioning.LastModified.ToString("F"), deviceAndConfigurationTable);
                    combinedGroupHtmlPage += groupHtmlPage;
                }
            }

            combinedGroupHtmlPage += "</ul></div>";

            return combinedGroupHtmlPage;
        }

        /// <summary>
        /// One row per message. Each row starts with an empty string, which adds no element, so the
        /// row holds only the escaped message cell.
        /// </summary>
        private static String GetNotificationsTable(List<String> notifications)
        {
            var notificationsTableRow = new List<String>();

            foreach (var notification in notifications)
            {
                var deviceRow = GetTableRow(new List<String>
                {
                    "",
                    GetTableRowCell(Utils.EscapeHtml(notification), true, true, true)
                });

                notificationsTableRow.Add(deviceRow);
            }

            var notificationsTable = string.Format("<div><h3 style ='width:100%;text-align:center;'>{0}</h3>{1}</div>", Utils.EscapeHtml(AppResources.DeviceNotificationStatus), GetTable(notificationsTableRow, true));
            return notificationsTable;
        }

        /// <summary>
        /// The first four rows are always present; password rows are added after them only when
        /// requested. Name, description and passwords are escaped, while type and firmware version
        /// are inserted as they are.
        /// </summary>
        private static List<string> GetDeviceInfoTableRows(DeviceInfo deviceInfo, Boolean withAdminPwd, Boolean withUserPwd)
        {
            var deviceRows = new List<String>
            {
                GetTableRow(new List<String>
                {
                    GetTableRowCell(Utils.EscapeHtml(AppResources.DeviceName), true, true, true),
                    GetTableRowCell(Utils.EscapeHtml(deviceInfo.Name), true, true, true)
                }),
                GetTableRow(new List<String>
                {
                    GetTableRowCell(Utils.EscapeHtml(AppResources.Description), true, true, true),
                    GetTableRowCell(Utils.EscapeHtml(deviceInfo.Description), true, true, true)
                }),
                GetTableRow(new List<String> {
                    GetTableRowCell(AppResources.DeviceType, true, true, true),
                    GetTableRowCell(Utils.ConvertEsmxTypeToName(deviceInfo.Type), true, true, true)
                }),
                GetTableRow(new List<String> {
                    GetTableRowCell(AppResources.FwVersion, true, true, true),
                    GetTableRowCell(deviceInfo.FwVersion, true, true, true)
                })
            };

            if (withAdminPwd)
            {
                deviceRows.Add(
                    GetTableRow(new List<String> {
                        GetTableRowCell(AppResources.AdminPassword, true, true, true),
                        GetTableRowCell(Utils.EscapeHtml(deviceInfo.AdminPassword), true, true, true)
                    })
                );
            }

            if (withUserPwd)
            {
                deviceRows.Add(
                    GetTableRow(new List<String> {
                        GetTableRowCell(AppResources.UserPassword, true, true, true),
                        GetTableRowCell(Utils.EscapeHtml(deviceInfo.UserPassword), true, true, true)
                    })
                );
            }

            return deviceRows;
        }

        /// <summary>
        /// Lazily yields one message for each ErrorIndex value whose bit Utils.IsBitSet reports as
        /// set in deviceErrors, using the enum's numeric value as the bit index, in the order
        /// Enum.GetValues returns them (ascending value). Nothing runs until the result is
        /// enumerated; the callers' AddRange enumerates it at once.
        /// </summary>
        public static IEnumerable<String> GetErrorStrings(Byte deviceErrors)
        {
            foreach (ErrorIndex errorIndex in Enum.GetValues(typeof(ErrorIndex)))
            {
                if (Utils.IsBitSet(deviceErrors, (Byte)errorIndex))
                {
                    yield return ErrorToStringConverter.GetErrorString(errorIndex);
                }
            }
        }

        /// <summary>
        /// Row order is fixed, and detail rows follow their switch rows: light regulation, motion
        /// detection and standby each print a Yes/No row and add details only when on. For example,
        /// a Switch-type configuration with regulation on and motion and standby off gives 8 rows:
        /// name, regulation Yes, switch-on limit, auto switch-off, motion No, standby No, state
        /// after power failure, push-button behaviour.
        /// </summary>
        private static String GetConfigurationTable(Configuration configuration)
        {
            var configRows = new List<String>();

            configRows.Add(
                GetTableRow(new List<String>
                {
                    GetTableRowCell(Utils.EscapeHtml(AppResources.ConfigurationName), true, true, true),
                    GetTableRowCell(Utils.EscapeHtml(configuration.Name), true, true, true)
                })
            );

            configRows.Add(
                GetTableRow(new List<String>
                {
                    GetTableRowCell(AppResources.LightRegulation + " " + AppResources.Active, true, true, true),
                    GetTableRowCell(configuration.DayLightRegulation ? AppResources.Yes : AppResources.No, true, true, true)
                })
            );

            if (configuration.DayLightRegulation)
            {
                // Dali and Switch both show RegulationValue, labelled as regulation value for Dali
                // and as switch-on limit for Switch; any other type gets neither row but still
                // gets the auto switch-off row. A value of 40 shows as '40 %'.
                if (configuration.Type == EsmxType.Dali)
                {
                    configRows.Add(
                        GetTableRow(new List<String>
                        {
                            GetTableRowCell(AppResources.RegulationValue, true, true, true),
                            GetTableRowCell(configuration.RegulationValue + " %", true, true, true)
                        })
                    );
                }

                if (configuration.Type == EsmxType.Switch)
                {
                    configRows.Add(
                        GetTableRow(new List<String>
                        {
                            GetTableRowCell(AppResources.SwitchOnLimit, true, true, true),
                            GetTableRowCell(configuration.RegulationValue + " %", true, true, true)
                        })
                    );
                }

                configRows.Add(
                    GetTableRow(new List<String>
                    {
                        GetTableRowCell(AppResources.AutoSwitchOff, true, true, true),
                        GetTableRowCell(configuration.LsAutomaticSwitchOff ? AppResources.Yes : AppResources.No, true, true, true)
                    })
                );
            }
            else
            {
                // With regulation off, only Dali configurations get start mode and switch-on level
                // rows; SwitchOnMode is cast to SwitchOnModeState so it can be turned into text.
                if (configuration.Type == EsmxType.Dali)
                {
                    configRows.Add(
                        GetTableRow(new List<String> {
                            GetTableRowCell(AppResources.StartWith, true, true, true),
                            GetTableRowCell(Utils.ConvertSwitchOnModeToString((SwitchOnModeState)configuration.SwitchOnMode), true, true, true)
                        })
                    );
                    configRows.Add(
                        GetTableRow(new List<String> {
                            GetTableRowCell(AppResources.SwitchOnLevel, true, true, true),
                            GetTableRowCell(configuration.SwitchOnLevel + " %", true, true, true)
                        })
                    );
                }
            }

            configRows.Add(
                GetTableRow(new List<String>
                {
                    GetTableRowCell(AppResources.MotionDetection + " "+ AppResources.Active, true, true, true),
                    GetTableRowCell(configuration.MotionDetection ? AppResources.Yes : AppResources.No, true, true, true)
                })
            );

            if (configuration.MotionDetection)
            {
                configRows.Add(
                    GetTableRow(new List<String>
                    {
                        GetTableRowCell(AppResources.SwitchOffDelay, true, true, true),
                        GetTableRowCell(Utils.ConvertSwitchoffDelayTimeValueToString(configuration.SwitchOffDelayTime), true, true, true)
                    })
                );

                configRows.Add(
                    GetTableRow(new List<String>
                    {
                        GetTableRowCell(AppResources.AutomaticSwitchOn, true, true, true),
                        GetTableRowCell(configuration.MdAutomaticSwitchOn ? AppResources.Yes : AppResources.No, true, true, true)
                    })
                );
            }

            configRows.Add(
                GetTableRow(new List<String>
                {
                    GetTableRowCell(AppResources.ActivateStandbyLevel, true, true, true),
                    GetTableRowCell(configuration.StandByLevelState ? AppResources.Yes : AppResources.No, true, true, true)
                })
            );

            if (configuration.StandByLevelState)
            {
                // The standby level row is for Dali only, while standby time is shown for every
                // type.
                if (configuration.Type == EsmxType.Dali)
                {
                    configRows.Add(
                        GetTableRow(new List<String>
                        {
                            GetTableRowCell(AppResources.StandByLevel, true, true, true),
                            GetTableRowCell(configuration.StandByLevel + " %", true, true, true)
                        })
                    );
                }

                configRows.Add(
                    GetTableRow(new List<String>
                    {
                        GetTableRowCell(AppResources.StandByTime, true, true, true),
                        GetTableRowCell(Utils.ConvertPirValueWithInfiniteToString(configuration.StandByTime), true, true, true)
                    })
                );
            }

            configRows.Add(
                GetTableRow(new List<String>
                {
                    GetTableRowCell(AppResources.StateAfterPowerFailure, true, true, true),
                    GetTableRowCell(Utils.ConvertStateAfterPowerFailureValueToString(configuration.StateAfterPowerFailure), true, true, true)
                })
            );

            configRows.Add(
                GetTableRow(new List<String>
                {
                    GetTableRowCell(AppResources.PushButtonBehaviour, true, true, true),
                    GetTableRowCell(Utils.ConvertPushbuttonBehaviourToString(configuration.PushButtonBehaviour), true, true, true)
                })
            );

            // Dali configurations end with maximum and minimum light level; a Dali configuration
            // with regulation, motion detection and standby all on yields 14 rows in total.
            if (configuration.Type == EsmxType.Dali)
            {
                configRows.Add(
                    GetTableRow(new List<String>
                    {
                        GetTableRowCell(AppResources.MaxLightLevel, true, true, true),
                        GetTableRowCell(configuration.MaxLightLevel + " %", true, true, true)
                    })
                );

                configRows.Add(
                    GetTableRow(new List<String>
                    {
                        GetTableRowCell(AppResources.MinLightLevel, true, true, true),
                        GetTableRowCell(configuration.MinLightLevel + " %", true, true, true)
                    })
                );
            }

            // The configuration label and the rows go in unescaped; the row texts are either
            // escaped above or built from numbers, resource strings and converters.
            return "<div><h3 style ='width:100%;text-align:center;'>" + AppResources.Configuration + "</h3>" + GetTable(configRows, true) + "</div>";
        }

        /// <summary>
        /// Wraps already-built tables under a heading and an italic description. Both strings are
        /// inserted as they are, so callers escape them first; with a null or empty table list,
        /// header and description are dropped and an empty div comes back.
        /// </summary>
        private static String GetContainer(List<String> tables, String tableHeader = "", String tableDescription = "")
        {
            if (tables == null || tables.Count == 0)
            {
                return @"<div></div>";
            }

            var combinedTable = tables.Aggregate("", (current, table) => current + table);

            return $@"
            <div>
               <h2>{tableHeader}</h2>
               <p><h3><i>{tableDescription}</i></h3></p>
               <div>{combinedTable}</div>
            </div>";
        }

        /// <summary>
        /// Concatenates rows inside a div with class 'table', adding 'noborder' when noBorder is
        /// true, which the stylesheet uses to remove the outer border. Every caller in this file
        /// passes true. A null or empty row list gives an empty div.
        /// </summary>
        private static String GetTable(List<String> tableRows, Boolean noBorder = false)
        {
            if (tableRows == null || tableRows.Count == 0)
            {
                return @"<div></div>";
            }

            var combinedTableRow = tableRows.Aggregate("", (current, tableRow) => current + tableRow);

            var tableElementCssClasses = noBorder ? "table noborder" : "table";

            return $@"
            <div class='{tableElementCssClasses}'>
                   {combinedTableRow}
            </div>";
        }

        /// <summary>
        /// Concatenates cells into a 'tableRow' div; a null or empty cell list gives an empty div
        /// instead of an empty row.
        /// </summary>
        private static String GetTableRow(List<String> rowCells)
        {
            if (rowCells == null || rowCells.Count == 0)
            {
                return @"<div></div>";
            }

            var combinedRowCell = rowCells.Aggregate("", (current, rowCell) => current + rowCell);

            return $@"
            <div class='tableRow'>
                    {combinedRowCell}
            </div>";
        }

        /// <summary>
        /// The class depends on halfWidth and withBorder. For example, (content, true, true, true)
        /// gives class='tableRowHalfCell ' with a trailing space because bold is false, and
        /// halfWidth false with withBorder false gives 'tableRowCellNoBorder'. With withStyle false
        /// the div has no class attribute. cellContent is inserted raw.
        /// </summary>
        private static String GetTableRowCell(String cellContent, Boolean halfWidth = false, Boolean withStyle = true, Boolean withBorder = true, Boolean bold = false)
        {
            var cssClass = ""; 

            if (withStyle)
            {
                var cellCssClass = halfWidth
                    ? (withBorder ? "tableRowHalfCell" : "tableRowCellHalfNoBorder")
                    : (withBorder ? "tableRowCell" : "tableRowCellNoBorder");


                cssClass = "class='" + cellCssClass + " " + (bold ? "bold" : "") + "'";
            }

            return $@"<div {cssClass}>{cellContent}</div>";
        }

        /// <summary>
        /// Final wrapper: a UTF-8 meta tag, the title, the stylesheet inlined in a style element,
        /// then a header row and the content. Every argument is inserted as is, so escaping must
        /// already be done.
        /// </summary>
        private static String GetHtmlPage(String htmlTitle, String contentHeader, String content)
        {
            return $@"
                    <!DOCTYPE html>
                    <html>
                        <head>
                            <meta charset='utf-8'/>
                            <title>{htmlTitle}</title>
                            <style>{ReportCss}</style>
                        </head>
                        <body>
                            <div class='contentHeader'>
                                <div class='table noborder'>
                                    <div class='tableRow'>
                                         <div class='tableRowCellNoBorder'><h1>{contentHeader}</h1></div>
                                    </div>
                                </div>
                            </div>
                            <div>
                            {content}
                            </div>
                        </body>
                    </html>";
        }

        /// <summary>
        /// Inlined into every page so the page carries its own styling; it defines the class names
        /// emitted by the table, row, cell and page builders, with rows and cells laid out through
        /// display:table-row and display:table-cell.
        /// </summary>
        private const String ReportCss = @"
                    .contentHeader{text-align:center;width:100%;}
                    .table{display:table;width:100%;border-spacing:3px;border-collapse: separate;border:1px solid #dcdcdc;margin-bottom:10px;}
                    .tableHeading{background-color:#EEE;display:table-header-group;font-weight:bold;}
                    .tableRow{display:table-row;}
                    .tableRowCell{border-bottom:1px solid #dcdcdc;display:table-cell;width:100%;}
                    .tableRowCell .tableRowCellNoBorder{border:0px}
                    .tableRowHalfCell{border-bottom:1px solid #dcdcdc;display:table-cell;padding:5px 5px 5px 5px;width:50%;}
                    .tableRowCellHalf .tableRowCellHalfNoBorder{border:0px}
                    .bold{font-weight:bold}
                    .noborder{border:0px;}
                    .border{border:1px solid #dcdcdc;}";
    }
}
