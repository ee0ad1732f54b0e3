/*
 * Server-side contract that writes device, user and admin log entries, each with its own
 * source-type enum. It holds the configuration tree, namespace browser, SQLite log and network
 * settings, and covers updates, licensing, restart and system tasks. GetUpdates and GetLicense sit
 * beside RefreshUpdates and RefreshLicense, with License as a read-only property.
 */
using MelviLix.Data;
using System;
using MelviLix.Log;
using MelviLix.Log.Data;
using MelviLix.Log.Common;
using MelviLix.NameSpace;
using MelviLix.Network;

namespace MelviLix.Interfaces
{
    public interface IServer
    {
        void LogDeviceMessage(MessageType type, string assembly, string device, string message, Exception ex);

        void LogUserMessage(UserLogSourceType type, string user, string message);

        void LogConfigMessage(AdminLogSourceType type, string user, string message);

        string BuildingPath { get; }

        NamespaceBrowser NameSpaceBrowser { get; set; }
        NodeHost Configuration { get; set; }
        SQLiteServerLog ServerLog { get; set; }

        void RestartConfiguration();

        UpdateData GetUpdates();

        UpdateData RefreshUpdates();

        void UpdateSystem();

        License2 GetLicense();

        License2 RefreshLicense();

        NetworkSettings NetworkSettings { get; set; }

        string ServerPath { get; }

        License2 License { get; }

        void InstallBeta();

        void CheckDateTime();

        string GetCurrentDeviceName();
    }
}
