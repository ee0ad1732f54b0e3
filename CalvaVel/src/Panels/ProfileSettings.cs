/*
 * Edits one connection profile in a WinForms panel. The profile is either typed in by hand or
 * looked up by access ID through a SOAP web service. The host calls ShowData to load a profile and
 * the shared profile list into the controls. OK writes the controls back into that same profile
 * object, appends it to the list when adding, and then raises ConnectionPropertiesComplete with
 * true. Cancel raises the event with false and does not touch the profile, and the Manual check
 * box switches which inputs are shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelviLix;
using MelviLix.NORSAVANService;
using MelviLix.Helpers;
using CalvaVel.Data;
using CalvaVel.Helpers;

namespace CalvaVel.Panels
{
  public partial class ProfileSettings : UserControl
  {
    public delegate void ConnectionPropertiesCompleteDelegate( Boolean success );
    /// <summary>
    /// Raised with true after OK saves and with false on Cancel. It is invoked with no null check,
    /// so a handler must be attached before either button is clicked.
    /// </summary>
    public event ConnectionPropertiesCompleteDelegate ConnectionPropertiesComplete;
    public ConnectionProfile currentProfile;
    public List< ConnectionProfile > ProfileList = new List< ConnectionProfile >( );
    /// <summary>
    /// When true, the panel title shows "Add" and OK appends currentProfile to ProfileList.
    /// </summary>
    private Boolean mAddingProfile = false;
    private System.Resources.ResourceManager mResourceManager = new System.Resources.ResourceManager( "CalvaVel.Properties.Localization", System.Reflection.Assembly.Load( "CalvaVel" ) );

    public ProfileSettings( )
    {
      InitializeComponent( );
      Translate( );
      SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
    }

    public void Translate( )
    {
      checkBoxManual.Text = mResourceManager.GetString( "ManualConfiguration" );
      labelAccessID.Text = mResourceManager.GetString( "AccessID" );
      labelServerName.Text = mResourceManager.GetString( "ServerName" );
      labelServerAddress.Text = mResourceManager.GetString( "ServerAddress" );
      linkLabelFind.Text = mResourceManager.GetString( "Find" );
      labelUserName.Text = mResourceManager.GetString( "Username" );
      labelPassword.Text = mResourceManager.GetString( "Password" );
      cmButtonOK.Text = mResourceManager.GetString( "OK" );
      cmButtonCancel.Text = mResourceManager.GetString( "Cancel" );
      cmButtonKeyboard.Text = mResourceManager.GetString( "Keyboard" );
      checkBoxRememberMe.Text = mResourceManager.GetString( "RememberMe" );
    }

    /// <summary>
    /// Keeps references to profile and profileList rather than copies, so the edits made on OK
    /// reach the caller's objects. Hiding panelMore when adding is overridden by the Manual branch
    /// below.
    /// </summary>
    public void ShowData( IConnectionPanelHost host, ConnectionProfile profile, List< ConnectionProfile > profileList, Boolean addingProfile )
    {
      mAddingProfile = addingProfile;
      currentProfile = profile;
      ProfileList = profileList;

      if ( mAddingProfile )
      {
        panelMore.Visible = false;
        labelTitle.Text = mResourceManager.GetString( "Add" );
      }
      else
      {
        labelTitle.Text = profile.Name;
      }

      // Setting Checked raises checkBoxManual_CheckedChanged only when the value changes. The
      // explicit branch below therefore sets visibility in either case, though it does not set
      // panelMore.Enabled.
      checkBoxManual.Checked = currentProfile.Manual;

      if ( currentProfile.Manual )
      {
        labelAccessID.Visible = textBoxAccessID.Visible = false;
        panelMore.Visible = true;
      }
      else
      {
        labelAccessID.Visible = textBoxAccessID.Visible = true;
        panelMore.Visible = false;
      }

      textBoxAccessID.Text = currentProfile.AccessID;
      textBoxServerName.Text = currentProfile.Name;
      textBoxServerAddress.Text = currentProfile.ServerUrl;
      textBoxUserName.Text = currentProfile.UserName;
      textBoxPassword.Text = currentProfile.Password;
      checkBoxRememberMe.Checked = currentProfile.RememberMe;
    }

    /// <summary>
    /// Manual, user name, password and RememberMe are written first. If the access ID lookup fails,
    /// those fields stay changed, but the profile is not added and the event is not raised.
    /// </summary>
    private void buttonOK_Click( object sender, EventArgs e )
    {
      currentProfile.Manual = checkBoxManual.Checked;
      currentProfile.UserName = textBoxUserName.Text;
      currentProfile.Password = textBoxPassword.Text;
      currentProfile.RememberMe = checkBoxRememberMe.Checked;

      if ( currentProfile.Manual )
      {
        currentProfile.Name = textBoxServerName.Text;
        currentProfile.ServerUrl = AppendPrefix( textBoxServerAddress.Text );
        currentProfile.DynamicIP = false;
      }
      else
      {
        try
        {
          // The endpoint is BridgeUrl.Url with the service path concatenated directly, so Url must
          // already end with a slash.
          using ( NORSAVANServiceSoapClient binding = new NORSAVANServiceSoapClient( BridgeUrl.GetBinding( 5 ), new System.ServiceModel.EndpointAddress( BridgeUrl.Url + "WebService/NORSAVANService.asmx" ) ) )
          {
            // Any exception here, including a failed call or a null result, ends up in the catch
            // below.
            Controllers2 controllers = binding.GetController( textBoxAccessID.Text );
            currentProfile.AccessID = controllers.AccessID;
            currentProfile.Name = controllers.ServerName;
            currentProfile.ServerUrl = AppendPrefix( controllers.PublicAddress );
            currentProfile.DynamicIP = controllers.DynamicIP;
            currentProfile.LocalAddress = AppendPrefix( controllers.LocalAddress );
            currentProfile.PublicKey = controllers.PublicKey;
          }
        }
        catch ( Exception )
        {
          MessageBox.Show( mResourceManager.GetString( "AccessIDNotFound" ) );
          return;
        }
      }

      if ( mAddingProfile )
      {
        ProfileList.Add( currentProfile );
      }

      ConnectionPropertiesComplete( true );
    }

    private String AppendPrefix( String source )
    {
      if ( String.IsNullOrEmpty( source ) ) return String.Empty;

      String result = source;

      if ( !result.StartsWith( "http" ) )
      {
        result = "https://" + source;
      }
      if ( !result.EndsWith( "/" ) )
      {
        result = result + "/";
      }

      return result;
    }

    private void buttonCancel_Click( object sender, EventArgs e )
    {
      ConnectionPropertiesComplete( false );
    }

    /// <summary>
    /// Clears the field on focus, so the stored password is not edited in place. If the field is
    /// left empty, OK saves an empty password.
    /// </summary>
    private void textBoxPassword_Enter( object sender, EventArgs e )
    {
      textBoxPassword.Text = "";
    }

    private void buttonFind_Click( object sender, EventArgs e )
    {
      ServerFindForm ServerFindForm = new ServerFindForm( );
      ServerFindForm.ShowDialog( );

      if ( ServerFindForm.DialogResult == DialogResult.OK )
      {
        textBoxServerName.Text = ServerFindForm.SelectedLocation;
        // The address is built here with https and a trailing slash, so AppendPrefix on OK leaves
        // it unchanged.
        textBoxServerAddress.Text = "https://" + ServerFindForm.SelectedIP + "/";
      }
    }

    private void cmButtonKeyboard_Click( object sender, EventArgs e )
    {
      OnScreenKeyboard.ShowOsk( );
    }

    private void ProfileSettings_SizeChanged( object sender, EventArgs e )
    {
      // Recenters panel2 within panelMain's current size after each resize.
      FenbeTor.Helpers.FrameSizeClass.CenterPanel( panelMain.Width, panelMain.Height, panel2 );
    }

    private void checkBoxManual_CheckedChanged( object sender, EventArgs e )
    {
      // Hidden inputs are also disabled, so they cannot take focus.
      if ( checkBoxManual.Checked )
      {
        labelAccessID.Visible = textBoxAccessID.Visible = false;
        panelMore.Enabled = true;
        panelMore.Visible = true;
      }
      else
      {
        labelAccessID.Visible = textBoxAccessID.Visible = true;
        panelMore.Enabled = false;
        panelMore.Visible = false;
      }
    }
  }
}
