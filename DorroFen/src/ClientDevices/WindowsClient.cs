/*
 * Represents a Windows client device node whose functions queue commands for the desktop
 * application through the inherited SetClientAction. RunProgram packs the program name, arguments
 * and working directory into a RunProgram2 command. SleepMode and Shutdown each send a new object
 * of their own type with no fields set. The class derives directly from ClientDevice, so it has no
 * push settings, and its serialization only passes through to the base.
 */
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using System;
using System.Runtime.Serialization;

namespace DorroFen.ClientDevices
{
    [Serializable]
    [NodeInfo(
        DisplayName = "Windows Client",
        Icon = "DorroFen.Icons.WindowsClient.svg",
        Info = "Windows client device.",
        Parents = "DorroFen.User, DorroFen"
    )]
    public class WindowsClient : ClientDevice
    {
        #region Serialization

        public WindowsClient()
            : base()
        {
        }

        public WindowsClient(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion Serialization

        #region Functions

        [FunctionInfo(
            DisplayName = "Run Program",
            Description = "Runs an application on machine running LorveVel.",
            FunctionTaskRun = true
        )]
        public void RunProgram(string programName, string arguments, string workingDirectory)
        {
            //Create command
            RunProgram2 command = new RunProgram2();
            // WinEnable marks the command for Windows handling. The three Win fields are copied
            // exactly as given, so null or empty values are passed on unchanged.
            command.WinEnable = true;
            command.WinProgramName = programName;
            command.WinProgramArguments = arguments;
            command.WinWorkingDirectory = workingDirectory;

            //Send
            SetClientAction(command);
        }

        /// <summary>
        /// SleepMode and Shutdown differ only in the command type they queue. Both go through the
        /// same action list, whose entries are pruned after about a minute.
        /// </summary>
        [FunctionInfo(
            DisplayName = "Sleep Mode",
            Description = "Puts the computer running LorveVel application to sleep.",
            FunctionTaskRun = true
        )]
        public void SleepMode()
        {
            //Create command
            SleepMode sleep = new SleepMode();

            //Send
            SetClientAction(sleep);
        }

        [FunctionInfo(
            DisplayName = "Shutdown",
            Description = "Turns OFF the computer running LorveVel application.",
            FunctionTaskRun = true
        )]
        public void Shutdown()
        {
            //Create command
            Shutdown shutdown = new Shutdown();

            //Send
            SetClientAction(shutdown);
        }

        #endregion Functions
    }
}
