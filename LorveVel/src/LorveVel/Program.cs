namespace LorveVel
{
  using Microsoft.Win32;
  using System;
  using System.Windows.Forms;
  using MelviLix;

  internal class Program
  {
    [STAThread]
    private static void Main(params string[] args)
    {
      ClientForm clientForm = new ClientForm(args);
      Application.EnableVisualStyles();
      Application.Run(clientForm);
    }
  }
}
