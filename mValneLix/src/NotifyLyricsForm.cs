/*
 * Borderless, topmost popup that sits in the bottom-right corner of the primary screen and shows
 * either a track (artist, title, a short lyrics teaser and a photo) or a plain text message. The
 * owner calls one of the two ShowNotify overloads. CloseTimer, which the owner may reconfigure,
 * closes the popup when it ticks. Clicking the artist, title, photo or "full lyrics" label opens
 * the stored track's LyricsURL in the shell, but only for absolute http or https addresses. The
 * background bitmap is applied once, on Load, through the base class's SetBitmap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using mValneLix.Properties;
using mValneLix.Core;

namespace mValneLix
{
	/// <summary>
	/// Описание для NotifyLyricsForm.
	/// </summary>
	public class NotifyLyricsForm : PerPixelAlphaForm
	{
		private System.Windows.Forms.Label _mArtist;
		private System.Windows.Forms.PictureBox _mArtistPhoto;
		private System.Windows.Forms.PictureBox _mCloseButton;
		private System.Windows.Forms.Label _mSong;
		/// <summary>
		/// Public so the owner can set Interval and restart it before each ShowNotify; the designer
		/// enables it with a 10000 ms interval, so an untouched popup closes about 10 seconds after
		/// construction.
		/// </summary>
		public System.Windows.Forms.Timer CloseTimer;
		private System.Windows.Forms.Label _mSongTeaser;
		private System.Windows.Forms.Label _mFullLyrics;
		/// <summary>
		/// Track last passed to ShowNotify(TrackInfo); every click handler reads its LyricsURL, so
		/// it must hold the track currently on screen.
		/// </summary>
		public TrackInfo CurrentSongInfo = new TrackInfo();
		/// <summary>
		/// Only ShowNotify(TrackInfo) sets this to true; ShowNotify(string) and Close leave it
		/// unchanged, and the owner reads it together with IsDisposed.
		/// </summary>
		public bool IsShown = false;
		/// <summary>
		/// Owns CloseTimer, because the timer is created with this container, so disposing the
		/// container in Dispose also disposes the timer.
		/// </summary>
		private System.ComponentModel.IContainer _mComponents = null;
		
		#region Constructor and events handlers
		public NotifyLyricsForm()
		{
			_mInitializeComponents();
		}
				
		/// <summary>
		/// Positioning runs on Load, so it uses the form's size at that moment, which is the
		/// designer ClientSize plus any border.
		/// </summary>
		private void NotifyLyricsForm_Load(object sender, EventArgs e)
		{
			_mSetLocation();
			BackgroundImage = Resources.background;
			SetBitmap((Bitmap)BackgroundImage);
		}
		
		/// <summary>
		/// Puts the form's bottom-right corner on the working area's bottom-right corner, above the
		/// taskbar. For example, a 1920x1040 working area and a 311x127 form give (1609, 913).
		/// </summary>
		private void _mSetLocation()
		{
			int workingAreaRight = Screen.PrimaryScreen.WorkingArea.Right;
			int workingAreaBottom = Screen.PrimaryScreen.WorkingArea.Bottom;
			int x = workingAreaRight-Width;
			int y = workingAreaBottom-Height;
			SetDesktopLocation(x, y);
		}
		
		private void _mCloseButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Fills the labels from info, builds the teaser, picks the photo, then shows the form. The
		/// link label is made visible again because ShowNotify(string) hides it.
		/// </summary>
		public void ShowNotify(TrackInfo info)
		{
			CurrentSongInfo = info;
			
			if (!_mFullLyrics.Visible)
				_mFullLyrics.Visible = true;
			
			_mArtist.Text = info.Artist;
			_mSong.Text = info.Title;
			// Cleared first so a track without a teaser does not keep the previous track's text.
			_mSongTeaser.Text = string.Empty;
			
			if (!string.IsNullOrEmpty(info.LyricsTeaser)) {				
				// The stripped text is written back into the caller's TrackInfo, not into a copy.
				// Each "... " and "...\n" is removed with nothing put in its place.
				info.LyricsTeaser = info.LyricsTeaser.Replace("... ", string.Empty);
				info.LyricsTeaser = info.LyricsTeaser.Replace("...\n", string.Empty);
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				string[] words = info.LyricsTeaser.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
				
				// Keeps at most the first 6 space-separated words and adds "..." after a trailing
				// space. "one two three four five six seven" becomes "one two three four five six
				// ...", and "la la" becomes "la la ...".
				int i = 0, count = 6;
				if (words.Length<count)
					count = words.Length;
				
				while (i<count) {
					sb.AppendFormat("{0} ", words[i]);
					i++;
				}
				
				sb.Append("...");
				_mSongTeaser.Text = sb.ToString();
			}
			
			// ImageLocation loads asynchronously because WaitOnLoad is false, so Show is not held
			// up by the download; without a URL the bundled placeholder is shown.
			if (!string.IsNullOrEmpty(info.ArtistPhotoURL))
				_mArtistPhoto.ImageLocation = info.ArtistPhotoURL;
			else
				_mArtistPhoto.Image = Resources.no_photo;
			
			Show();
			IsShown = true;
			Refresh();
		}
		
		public void ShowNotify(string text)
		{
			// Текст переносится по строкам: от своего места до кнопки закрытия и низа окна.
			_mArtist.AutoSize = false;
			// With the designer layout this gives 280 - 100 = 180 pixels of width and 127 - 6 =
			// 121 of height. AutoSize must be off first, or the label would resize to its text and
			// ignore this size.
			_mArtist.Size = new Size(_mCloseButton.Left - _mArtist.Left, ClientSize.Height - _mArtist.Top);
			_mArtist.Text = text;
			// Hidden because a text message has no track and so no link to open.
			_mFullLyrics.Visible = false;
			Show();
			Refresh();
		}
				
		private static void _mOpenLyricsURL(string url)
		{
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) &&
			    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
				Process.Start(uri.AbsoluteUri);
		}
		
		private void _mLyricsURL_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(CurrentSongInfo.LyricsURL))
				_mOpenLyricsURL(CurrentSongInfo.LyricsURL);
		}
		
		/// <summary>
		/// Wired to the artist photo's Click in the designer; the teaser label itself has no click
		/// handler.
		/// </summary>
		private void _mSongTeaser_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(CurrentSongInfo.LyricsURL))
				_mOpenLyricsURL(CurrentSongInfo.LyricsURL);
		}
		
		private void _mSong_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(CurrentSongInfo.LyricsURL))
				_mOpenLyricsURL(CurrentSongInfo.LyricsURL);
		}
		
		private void _mArtist_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(CurrentSongInfo.LyricsURL))
				_mOpenLyricsURL(CurrentSongInfo.LyricsURL);
		}
		#endregion
				
		#region Timer event handler
		/// <summary>
		/// The timer is disabled before closing, so it does not keep ticking after the form is
		/// gone.
		/// </summary>
		private void _mCloseTimer_Tick(object sender, EventArgs e)
		{
			CloseTimer.Enabled = false;
			Close();
		}
		#endregion
		
		#region Dispose
		/// <summary>
		/// Освободить все используемые ресурсы.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, and with it CloseTimer, before the base form
			// releases its own resources.
			if(disposing && _mComponents != null)
			        _mComponents.Dispose();

  			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		private void _mInitializeComponents()
		{
			_mComponents = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotifyLyricsForm));
			this._mArtist = new System.Windows.Forms.Label();
			this._mSong = new System.Windows.Forms.Label();
			// Passing the container here is what ties the timer's lifetime to this form's Dispose.
			this.CloseTimer = new System.Windows.Forms.Timer(_mComponents);
			this._mSongTeaser = new System.Windows.Forms.Label();
			this._mFullLyrics = new System.Windows.Forms.Label();
			this._mCloseButton = new System.Windows.Forms.PictureBox();
			this._mArtistPhoto = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this._mCloseButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._mArtistPhoto)).BeginInit();
			this.SuspendLayout();
			// 
			// _mArtist
			// 
			this._mArtist.AutoSize = true;
			this._mArtist.BackColor = System.Drawing.Color.Transparent;
			this._mArtist.Cursor = System.Windows.Forms.Cursors.Hand;
			this._mArtist.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this._mArtist.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(228)))), ((int)(((byte)(41)))), ((int)(((byte)(41)))));
			this._mArtist.Location = new System.Drawing.Point(100, 6);
			this._mArtist.Name = "_mArtist";
			// A zero width is a placeholder; AutoSize is on, so the label grows to fit the text
			// set in ShowNotify.
			this._mArtist.Size = new System.Drawing.Size(0, 22);
			this._mArtist.TabIndex = 0;
			this._mArtist.Click += new System.EventHandler(this._mArtist_Click);
			// 
			// _mSong
			// 
			this._mSong.AutoSize = true;
			this._mSong.BackColor = System.Drawing.Color.Transparent;
			this._mSong.Cursor = System.Windows.Forms.Cursors.Hand;
			this._mSong.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this._mSong.Location = new System.Drawing.Point(100, 29);
			this._mSong.Name = "_mSong";
			this._mSong.Size = new System.Drawing.Size(0, 22);
			this._mSong.TabIndex = 5;
			this._mSong.Click += new System.EventHandler(this._mSong_Click);
			// 
			// CloseTimer
			//
			this.CloseTimer.Enabled = true;
			this.CloseTimer.Interval = 10000;
			this.CloseTimer.Tick += new System.EventHandler(this._mCloseTimer_Tick);
			// 
			// _mSongTeaser
			// 
			this._mSongTeaser.AutoSize = true;
			this._mSongTeaser.BackColor = System.Drawing.Color.Transparent;
			this._mSongTeaser.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this._mSongTeaser.Location = new System.Drawing.Point(101, 54);
			this._mSongTeaser.Name = "_mSongTeaser";
			this._mSongTeaser.Size = new System.Drawing.Size(0, 16);
			this._mSongTeaser.TabIndex = 6;
			// 
			// _mFullLyrics
			// 
			this._mFullLyrics.AutoSize = true;
			this._mFullLyrics.BackColor = System.Drawing.Color.Transparent;
			this._mFullLyrics.Cursor = System.Windows.Forms.Cursors.Hand;
			this._mFullLyrics.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this._mFullLyrics.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(2)))), ((int)(((byte)(72)))), ((int)(((byte)(151)))));
			this._mFullLyrics.Location = new System.Drawing.Point(176, 75);
			this._mFullLyrics.Name = "_mFullLyrics";
			this._mFullLyrics.Size = new System.Drawing.Size(120, 18);
			this._mFullLyrics.TabIndex = 7;
			this._mFullLyrics.Text = "Смотреть полностью...";
			this._mFullLyrics.Click += new System.EventHandler(this._mLyricsURL_Click);
			// 
			// _mCloseButton
			// 
			this._mCloseButton.BackColor = System.Drawing.Color.Transparent;
			this._mCloseButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this._mCloseButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this._mCloseButton.Image = Resources.close_button;
			this._mCloseButton.Location = new System.Drawing.Point(280, 5);
			this._mCloseButton.Name = "_mCloseButton";
			this._mCloseButton.Size = new System.Drawing.Size(16, 13);
			this._mCloseButton.TabIndex = 3;
			this._mCloseButton.TabStop = false;
			this._mCloseButton.Click += new System.EventHandler(this._mCloseButton_Click);
			// 
			// _mArtistPhoto
			// 
			this._mArtistPhoto.BackColor = System.Drawing.Color.Transparent;
			this._mArtistPhoto.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this._mArtistPhoto.Cursor = System.Windows.Forms.Cursors.Hand;
			// With ErrorImage null, a failed photo download leaves the box without the standard
			// error picture.
			this._mArtistPhoto.ErrorImage = null;
			this._mArtistPhoto.Location = new System.Drawing.Point(9, 8);
			this._mArtistPhoto.Name = "_mArtistPhoto";
			this._mArtistPhoto.Size = new System.Drawing.Size(85, 85);
			this._mArtistPhoto.TabIndex = 1;
			this._mArtistPhoto.TabStop = false;
			this._mArtistPhoto.WaitOnLoad = false;
			this._mArtistPhoto.Click += new System.EventHandler(this._mSongTeaser_Click);
			//
			// NotifyLyricsForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Gray;
			// Every layout number above fits this 311x127 client area; the close button at x 280
			// also sets the right edge of the wrapped message in ShowNotify(string).
			this.ClientSize = new System.Drawing.Size(311, 127);
			this.Controls.Add(this._mFullLyrics);
			this.Controls.Add(this._mSongTeaser);
			this.Controls.Add(this._mSong);
			this.Controls.Add(this._mCloseButton);
			this.Controls.Add(this._mArtistPhoto);
			this.Controls.Add(this._mArtist);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "NotifyLyricsForm";
			this.ShowInTaskbar = false;
			this.Text = "NotifyLyricsForm";
			this.TopMost = true;
			// The background bitmap and the screen position are applied on Load rather than here,
			// after every control has been added.
			this.Load += new System.EventHandler(this.NotifyLyricsForm_Load);
			((System.ComponentModel.ISupportInitialize)(this._mCloseButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._mArtistPhoto)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
