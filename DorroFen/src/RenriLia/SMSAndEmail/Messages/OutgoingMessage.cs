/*
 * Message node with recipients, text, an email subject and an optional sending block. Init looks
 * up the enclosing Messaging node and, when blocking is on, builds a one-shot timer whose Elapsed
 * handler clears the blocked flag. Stop tears the timer down, so Init must run again before
 * blocking works after a stop. ConvertSettings upgrades stored settings whose Text is a plain
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Timers;
using MelviLix.Log.Data;
using MelviLix.NameSpace;
using MelviLix.Plugin;
using MelviLix.ValueTypes;
using DorroFen;
using DorroFen.Helpers;
using MelviLix.Attributes;
using MelviLix.Data;

namespace RenriLia.SMSAndEmail.Messages {
  [Serializable]
  [NodeInfo(DisplayName = "Message", Icon = "RenriLia.SMSAndEmail.Icons.OutgoingMessage.png", Info = "OutgoingMessage is used for sending SMS and Email messages.", Description = "OutgoingMessage can be used for alerting the user about system events. Preset text message or message built in a task can be sent to the list of SMS and email addresses.")]
  public class OutgoingMessage : NodeBase, MelviLix.Obsolete.IConvertSettings {
    /// <summary>
    /// Set in Init from the nearest Messaging ancestor the host finds.
    /// </summary>
    private Messaging mHardwareInterface;
    private Timer mBlockingTimer;
    private bool mSendingBlocked;

    public OutgoingMessage() {
      // New nodes get an empty address book and a one-minute block interval.
      AddressBook = new Addresses();
      BlockIntervalMinutes = 1;
    }

    public OutgoingMessage(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
      // Entries are read in order. If one is missing, the values already read are kept, and
      // blocking falls back to off with a one-minute interval. AddressBook is not read here.
      try {
        Text = new CMString(info.GetString("Text"));
        EmailSubject = info.GetString("EmailSubject");
        BlockSending = info.GetBoolean("BlockSending");
        BlockIntervalMinutes = info.GetInt32("BlockIntervalMinutes");
      }
      catch (Exception) {
        BlockSending = false;
        BlockIntervalMinutes = 1;
      }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
    }

    [SettingInfo(DisplayName = "To", Description = "Message recipients.", 
      Editor = "RenriLia.SMSAndEmail.Config.RecipientsTypeEditor, RenriLia.SMSAndEmail")]
    public Addresses AddressBook { get; set; }

    [SettingInfo(DisplayName = "Message", Description = "Default outgoing message text.")]
    [ValueInfo(DisplayName = "Text", Description = "Outgoing message text set from tasks.", ValueTaskWritable = true)]
    public CMString Text { get; set; }

    [SettingInfo(DisplayName = "Email Subject", Description = "Subject of email message.")]
    public string EmailSubject { get; set; }

    [SettingInfo(DisplayName = "Block Sending", Category = "Blocking", Description = "Block consecutive sending of this message for interval specified in minutes.")]
    public bool BlockSending { get; set; }

    [SettingInfo(DisplayName = "Block Interval Minutes", Category = "Blocking", DefaultValue = 1, Description = "Time interval in minutes for blocking of consecutive message sending.")]
    public int BlockIntervalMinutes { get; set; }

    public override void Init() {
      mHardwareInterface = (Messaging)Host.GetParentObject(typeof(Messaging));
      // A timer is created only when blocking is on and the interval is positive; for example, 5
      // minutes gives 5 * 60 * 1000 = 300000 ms. With AutoReset false it fires once after being
      // started, not repeatedly.
      if (BlockSending && BlockIntervalMinutes > 0) {
        mBlockingTimer = new Timer(BlockIntervalMinutes * 60 * 1000) { AutoReset = false };
        mBlockingTimer.Elapsed += mBlockingTimer_Elapsed;
      }
    }

    public override void Start() {
    }

    public override void Stop() {
      // Detaching the handler first stops further Elapsed calls from reaching this node. The null
      // check makes Stop harmless when no timer exists or Stop runs twice.
      if (mBlockingTimer != null) {
        mBlockingTimer.Elapsed -= mBlockingTimer_Elapsed;
        mBlockingTimer.Stop();
        mBlockingTimer.Dispose();
        mBlockingTimer = null;
      }
    }

    [FunctionInfo(DisplayName = "SendSMSAndEmailMessage")]
    public void SendSMSAndEmailMessage() {
    }

    private void mBlockingTimer_Elapsed(object sender, ElapsedEventArgs e) {
      // Ends the blocking period by clearing the flag.
      mBlockingTimer.Stop();
      mSendingBlocked = false;
    }

    /// <summary>
    /// Text values stored as plain strings are wrapped in CMString. Other settings (EmailSubject,
    /// a string property, among them) and non-string values pass through unchanged, and the same
    /// list instance is returned.
    /// </summary>
    public List<MelviLix.Data.SettingData> ConvertSettings(List<SettingData> input) {
      foreach (var s in input) {
        if (s.Name == "Text" && s.Value is string)
          s.Value = new CMString((string) s.Value);
      }
      return input;
    }
  }
}
