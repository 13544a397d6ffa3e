/*
 * Hidden tray application form that loads player plugins, listens for track changes and shows
 * lyrics popups. On Load it fills _mPlayerList from the Plugins folder beside the entry
 * executable, calls Init on each plugin and subscribes to its OnTrackChanged. A track change
 * passes the TrackInfo to ValnelixNetSeeker.GetLyrics, stores it as the current track and, when
 * the track has a LyricsURL and ConfigManager enables notifications, shows the lyrics popup for
 * ConfigManager.BalloonShowTime. A left click on the tray icon shows a popup again based on the
 * current track and on whether any plugin reports playing. FormClosing unsubscribes and disposes
 * every plugin and the tray icon.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using mValneLix.Core;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace mValneLix
{
	/// <summary>
	/// Описание для mValneLix.
	/// </summary>
	public class mValneLixForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ContextMenuStrip _mTrayIconMenu;
		private System.Windows.Forms.ToolStripMenuItem _mTIMHelpMenu;
		private System.Windows.Forms.ToolStripMenuItem _mTIMExitMenu;
		private System.Windows.Forms.ToolStripMenuItem _mTIMSettingsMenu;
		private System.Windows.Forms.ToolStripSeparator _mTIMSeparator2;
		private System.Windows.Forms.ToolStripMenuItem _mTIMArtistAtValnelixMenu;
		private System.Windows.Forms.ToolStripMenuItem _mTIMAuthorSiteMenu;
		private System.Windows.Forms.ToolStripSeparator _mTIMSeparator3;
		private System.Windows.Forms.NotifyIcon _mTrayIcon;
		/// <summary>
		/// Last TrackInfo received from a plugin; the tray click handler reads it to choose between
		/// the lyrics popup and the "no lyrics" message.
		/// </summary>
		private TrackInfo _mCurrentTrack = new TrackInfo();
		/// <summary>
		/// Popup for track details. It is replaced with a new instance whenever it is found
		/// disposed, because a closed modeless form cannot be shown again.
		/// </summary>
		private NotifyLyricsForm _mNotifyLyricsForm = new NotifyLyricsForm();
		/// <summary>
		/// Separate popup for the plain text messages, so a message does not replace the track
		/// popup's contents.
		/// </summary>
		private NotifyLyricsForm _mNotifyNoLyricsForm = new NotifyLyricsForm();
		private System.ComponentModel.IContainer _mComponents = null;
		/// <summary>
		/// Stays null until _mLoadPlayers runs on Load; _mIsAnyoneSongPlaying checks for null, but
		/// the Load and FormClosing loops do not.
		/// </summary>
		private Dictionary<string, IPlayerSupportPlugin> _mPlayerList = null;
		
		public mValneLixForm()
		{
			_mInitializeComponents();
		}
						
		#region Event handlers

		/// <summary>
		/// Plugin loading must finish before the loop below, because every plugin is initialized
		/// with this form and subscribed from _mPlayerList.
		/// </summary>
		private void mValneLix_Load(object sender, EventArgs e)
		{
			_mLoadPlayers();
			
			// Close is requested but the method does not return; the loop below then runs over an
			// empty dictionary and does nothing.
			if (_mPlayerList.Count==0) {
				Informer.ShowError("Плагины не найдены!");
				Close();
			}
			foreach (IPlayerSupportPlugin plugin in _mPlayerList.Values) {
				plugin.Init(this);
				plugin.OnTrackChanged += new EventHandler(_mCurrentPlayer_OnTrackChanged);
			}
		}
		
		/// <summary>
		/// Raised by plugins. Only a TrackInfo argument is handled; any other EventArgs, or null,
		/// is ignored.
		/// </summary>
		private void _mCurrentPlayer_OnTrackChanged(object sender, EventArgs e)
		{
			TrackInfo info = e as TrackInfo;

			if (info!=null) {
				ValnelixNetSeeker.GetLyrics(info);
				_mCurrentTrack = info;

				// Tracks without a lyrics URL, or any track while notifications are off, are only
				// stored and not shown.
				if (!string.IsNullOrEmpty(info.LyricsURL) && ConfigManager.NotifyEnabled) {
					if (_mNotifyLyricsForm.IsShown)
						_mNotifyLyricsForm.Close();

					// Close on a shown modeless form disposes it, so this check is what turns a
					// closed popup into a fresh instance.
					if (_mNotifyLyricsForm.IsDisposed)
						_mNotifyLyricsForm = new NotifyLyricsForm();
					
					// The timer is stopped, then given the configured interval and started again,
					// so the countdown starts from zero for this track. Timer.Interval is in
					// milliseconds, so BalloonShowTime is read as milliseconds.
					_mNotifyLyricsForm.CloseTimer.Stop();
					_mNotifyLyricsForm.CloseTimer.Interval = ConfigManager.BalloonShowTime;					
					_mNotifyLyricsForm.CloseTimer.Enabled = true;
					_mNotifyLyricsForm.CloseTimer.Start();
					_mNotifyLyricsForm.ShowNotify(info);
				}
			}
		}
		
		private void _mTIMExitMenu_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		/// <summary>
		/// Plugins are unsubscribed before they are disposed, so a late OnTrackChanged cannot reach
		/// this form during shutdown.
		/// </summary>
		private void mValneLixForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			foreach (IPlayerSupportPlugin plugin in _mPlayerList.Values) {
				// A new delegate for the same instance method compares equal to the one added in
				// Load, so this removes that subscription.
				plugin.OnTrackChanged -= new EventHandler(_mCurrentPlayer_OnTrackChanged);
				plugin.Dispose();
			}
			// Disposes the tray icon so it is removed from the notification area when the app
			// exits.
			_mTrayIcon.Dispose();
		}
		
		private void _mTIMHelpMenu_Click(object sender, EventArgs e)
		{
			Process.Start("http://lyrics-player.example/?e=MusicPlayer&id=37");
		}

		private void _mTIMSettingsMenu_Click(object sender, EventArgs e)
		{
			// Each click opens another modeless SettingsForm, so several can be open at once.
			SettingsForm sf = new SettingsForm();
			sf.Show();
		}

		private void _mTIMAuthorSiteMenu_Click(object sender, EventArgs e)
		{
			Process.Start("http://developer-site.example/");
		}
		
		/// <summary>
		/// Only the left button is handled here; the right button opens the tray menu through
		/// ContextMenuStrip.
		/// </summary>
		private void _mTrayIcon_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button==MouseButtons.Left) {				
				// Case one: something is playing but the current track has no lyrics URL, so a
				// text message is shown.
				if (string.IsNullOrEmpty(_mCurrentTrack.LyricsURL) && _mIsAnyoneSongPlaying()) {
					if (_mNotifyNoLyricsForm.IsShown)
						_mNotifyNoLyricsForm.Close();
					
					if (_mNotifyNoLyricsForm.IsDisposed)
						_mNotifyNoLyricsForm = new NotifyLyricsForm();
					
					_mNotifyNoLyricsForm.CloseTimer.Interval = ConfigManager.BalloonShowTime;
					_mNotifyNoLyricsForm.CloseTimer.Enabled = true;
					_mNotifyNoLyricsForm.CloseTimer.Start();
					_mNotifyNoLyricsForm.ShowNotify("В данной композиции отсутствует текст.");
				}

				// Case two: no plugin reports playing. This wins over the track data, since the
				// stored track may be from an earlier song.
				if (!_mIsAnyoneSongPlaying()) {
					if (_mNotifyNoLyricsForm.IsShown)
						_mNotifyNoLyricsForm.Close();
					
					if (_mNotifyNoLyricsForm.IsDisposed)
						_mNotifyNoLyricsForm = new NotifyLyricsForm();
					
					_mNotifyNoLyricsForm.CloseTimer.Interval = ConfigManager.BalloonShowTime;
					_mNotifyNoLyricsForm.CloseTimer.Enabled = true;
					_mNotifyNoLyricsForm.CloseTimer.Start();
					_mNotifyNoLyricsForm.ShowNotify("Сейчас ничего не играет!");	
				}

				// Case three: something is playing and the track has a URL, so the stored track is
				// shown again in the lyrics popup with a restarted timer.
				if (!string.IsNullOrEmpty(_mCurrentTrack.LyricsURL) && _mIsAnyoneSongPlaying()) {
					if (_mNotifyLyricsForm.IsShown)
						_mNotifyLyricsForm.Close();
					
					if (_mNotifyLyricsForm.IsDisposed)
						_mNotifyLyricsForm = new NotifyLyricsForm();
					
					_mNotifyLyricsForm.CloseTimer.Stop();
					_mNotifyLyricsForm.CloseTimer.Interval = ConfigManager.BalloonShowTime;
					_mNotifyLyricsForm.CloseTimer.Enabled = true;
					_mNotifyLyricsForm.CloseTimer.Start();
					_mNotifyLyricsForm.ShowNotify(_mCurrentTrack);
				}
			}
		}
		
		/// <summary>
		/// Returns true when at least one plugin reports IsPlaying. For example, three plugins with
		/// one playing give a count of 1 and a result of true.
		/// </summary>
		private bool _mIsAnyoneSongPlaying()
		{
			bool isAnyoneSongPlaying = false;
			
			// Guards against being called before plugins load, or after loading failed.
			if (_mPlayerList==null || _mPlayerList.Count==0)
				return isAnyoneSongPlaying;
			
			int count = 0;
			// Every plugin is asked, even after a playing one has been found.
			foreach (IPlayerSupportPlugin plugin in _mPlayerList.Values) {
				if (plugin.IsPlaying())
					count++;
			}
			
			if (count>0)
				isAnyoneSongPlaying = true;
			
			return isAnyoneSongPlaying;
		}
				
		#endregion
		
		#region Dispose
		
		/// <summary>
		/// Освободить все используемые ресурсы.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, which owns the tray menu and the tray icon, then
			// the base form.
			if(disposing && _mComponents != null)
			        _mComponents.Dispose();

			base.Dispose(disposing);
		}

		#endregion
		
		#region Windows Form Designer generated code
		private void _mInitializeComponents()
		{
			_mComponents = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mValneLixForm));
			this._mTrayIconMenu = new System.Windows.Forms.ContextMenuStrip(_mComponents);
			this._mTIMArtistAtValnelixMenu = new System.Windows.Forms.ToolStripMenuItem();
			this._mTIMSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this._mTIMSettingsMenu = new System.Windows.Forms.ToolStripMenuItem();
			this._mTIMAuthorSiteMenu = new System.Windows.Forms.ToolStripMenuItem();
			this._mTIMSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this._mTIMHelpMenu = new System.Windows.Forms.ToolStripMenuItem();
			this._mTIMExitMenu = new System.Windows.Forms.ToolStripMenuItem();
			this._mTrayIcon = new System.Windows.Forms.NotifyIcon(_mComponents);
			this._mTrayIconMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// _mTrayIconMenu
			// 
			this._mTrayIconMenu.Font = new Font("Segoe UI", 9F);
			this._mTrayIconMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._mTIMArtistAtValnelixMenu,this._mTIMSeparator2,this._mTIMSettingsMenu,this._mTIMAuthorSiteMenu,this._mTIMSeparator3,this._mTIMHelpMenu,this._mTIMExitMenu});
			this._mTrayIconMenu.Name = "_mTrayIconMenu";
			this._mTrayIconMenu.Size = new System.Drawing.Size(209, 126);
			// 
			// _mTIMArtistAtValnelixMenu
			// 
			this._mTIMArtistAtValnelixMenu.Image = ((System.Drawing.Image)(resources.GetObject("_mTIMArtistAtValnelixMenu.Image")));
			this._mTIMArtistAtValnelixMenu.Name = "_mTIMArtistAtValnelixMenu";
			this._mTIMArtistAtValnelixMenu.Size = new System.Drawing.Size(208, 22);
			this._mTIMArtistAtValnelixMenu.Text = "Страница автора на ValneLix";
			// Wired to the help handler, so this item opens the same page as "Open help".
			this._mTIMArtistAtValnelixMenu.Click += new System.EventHandler(this._mTIMHelpMenu_Click);
			// 
			// _mTIMSeparator2
			// 
			this._mTIMSeparator2.Name = "_mTIMSeparator2";
			this._mTIMSeparator2.Size = new System.Drawing.Size(205, 6);
			// 
			// _mTIMSettingsMenu
			// 
			this._mTIMSettingsMenu.Image = ((System.Drawing.Image)(resources.GetObject("_mTIMSettingsMenu.Image")));
			this._mTIMSettingsMenu.Name = "_mTIMSettingsMenu";
			this._mTIMSettingsMenu.Size = new System.Drawing.Size(208, 22);
			this._mTIMSettingsMenu.Text = "Настройки";
			this._mTIMSettingsMenu.Click += new System.EventHandler(this._mTIMSettingsMenu_Click);
			// 
			// _mTIMAuthorSiteMenu
			// 
			this._mTIMAuthorSiteMenu.Name = "_mTIMAuthorSiteMenu";
			this._mTIMAuthorSiteMenu.Size = new System.Drawing.Size(208, 22);
			this._mTIMAuthorSiteMenu.Text = "Сайт разработчика";
			this._mTIMAuthorSiteMenu.Click += new System.EventHandler(this._mTIMAuthorSiteMenu_Click);
			// 
			// _mTIMSeparator3
			// 
			this._mTIMSeparator3.Name = "_mTIMSeparator3";
			this._mTIMSeparator3.Size = new System.Drawing.Size(205, 6);
			// 
			// _mTIMHelpMenu
			// 
			this._mTIMHelpMenu.Image = ((System.Drawing.Image)(resources.GetObject("_mTIMHelpMenu.Image")));
			this._mTIMHelpMenu.Name = "_mTIMHelpMenu";
			this._mTIMHelpMenu.Size = new System.Drawing.Size(208, 22);
			this._mTIMHelpMenu.Text = "Открыть помощь";
			this._mTIMHelpMenu.Click += new System.EventHandler(this._mTIMHelpMenu_Click);
			// 
			// _mTIMExitMenu
			// 
			this._mTIMExitMenu.Name = "_mTIMExitMenu";
			this._mTIMExitMenu.Size = new System.Drawing.Size(208, 22);
			this._mTIMExitMenu.Text = "Выход";
			this._mTIMExitMenu.Click += new System.EventHandler(this._mTIMExitMenu_Click);
			// 
			// _mTrayIcon
			// 
			this._mTrayIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this._mTrayIcon.ContextMenuStrip = this._mTrayIconMenu;
			this._mTrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("_mTrayIcon.Icon")));
			this._mTrayIcon.Text = "mValneLix";
			// The tray icon is visible from construction, so it appears before Load runs.
			this._mTrayIcon.Visible = true;
			this._mTrayIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this._mTrayIcon_MouseUp);
			//
			// mValneLixForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(335, 302);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "mValneLixForm";
			// Zero opacity, a minimized start and no taskbar entry keep the main window out of
			// sight, so the app is reached only through the tray icon.
			this.Opacity = 0;
			this.ShowInTaskbar = false;
			this.Text = "mValneLix";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.mValneLixForm_FormClosing);
			this.Load += new System.EventHandler(this.mValneLix_Load);
			this._mTrayIconMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		
		#region Player loader
		/// <summary>
		/// Any exception while locating or loading plugins is reported in a single error box and
		/// otherwise swallowed.
		/// </summary>
		private void _mLoadPlayers()
		{
			try {
				// An empty dictionary is assigned before the steps that can throw, so after a
				// failure Count is 0 rather than null, and Load reports that no plugins were
				// found.
				_mPlayerList = new Dictionary<string, IPlayerSupportPlugin>();
				// Plugins are looked for in a "Plugins" subfolder of the entry executable's
				// directory, not of the current working directory, and are matched with the
				// "*.dll" pattern.
				string pluginsDir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Plugins");
				_mPlayerList = PluginManager.LoadPlugins<IPlayerSupportPlugin>(pluginsDir, "*.dll");
			} catch { Informer.ShowError("Невозможно загрузить плагины."); }
		}
		#endregion
	}
}
