/*
 * Lets the user turn lyric notifications on or off and set how long one stays on screen. On load
 * the two controls take their values from ConfigManager, and the save button writes them back and
 * closes the form. The show time is shown in whole seconds, while ConfigManager.BalloonShowTime is
 * read as milliseconds. The designer method builds the controls and hooks up the Load and Click
 * handlers, so the constructor must run it before the form is shown.
 */
using System;
using System.Windows.Forms;

namespace mValneLix
{
	/// <summary>
	/// Настройки уведомлений.
	/// </summary>
	public class SettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox _mNotifyEnabled;
		private System.Windows.Forms.Label _mShowTimeLabel;
		private System.Windows.Forms.NumericUpDown _mShowTime;
		private System.Windows.Forms.Button _mSaveButton;
		/// <summary>
		/// Container for designer components; Dispose releases it along with the form.
		/// </summary>
		private System.ComponentModel.IContainer _mComponents = null;

		public SettingsForm()
		{
			_mInitializeComponents();
		}

		#region Event handlers

		private void SettingsForm_Load(object sender, EventArgs e)
		{
			_mNotifyEnabled.Checked = ConfigManager.NotifyEnabled;
			// Integer division turns milliseconds into seconds, so 10000 becomes 10 and 10999 also
			// becomes 10. A result outside the spinner's 1 to 3600 range makes NumericUpDown throw
			// ArgumentOutOfRangeException, so 500 ms, which becomes 0, would fail here.
			_mShowTime.Value = ConfigManager.BalloonShowTime / 1000;
		}

		private void _mSaveButton_Click(object sender, EventArgs e)
		{
			ConfigManager.NotifyEnabled = _mNotifyEnabled.Checked;
			// The decimal spinner value is cast to int. DecimalPlaces stays at its default of
			// zero, so the spinner works in whole seconds.
			ConfigManager.BalloonShowTime = (int)_mShowTime.Value;
			// Closing a form that was opened with Show also disposes it.
			Close();
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Освободить все используемые ресурсы.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && _mComponents != null)
				_mComponents.Dispose();

			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		private void _mInitializeComponents()
		{
			_mComponents = new System.ComponentModel.Container();
			this._mNotifyEnabled = new System.Windows.Forms.CheckBox();
			this._mShowTimeLabel = new System.Windows.Forms.Label();
			this._mShowTime = new System.Windows.Forms.NumericUpDown();
			this._mSaveButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this._mShowTime)).BeginInit();
			this.SuspendLayout();
			// 
			// _mNotifyEnabled
			// 
			this._mNotifyEnabled.AutoSize = true;
			this._mNotifyEnabled.Location = new System.Drawing.Point(12, 12);
			this._mNotifyEnabled.Name = "_mNotifyEnabled";
			this._mNotifyEnabled.Size = new System.Drawing.Size(160, 17);
			this._mNotifyEnabled.TabIndex = 0;
			this._mNotifyEnabled.Text = "Показывать уведомления";
			// 
			// _mShowTimeLabel
			// 
			this._mShowTimeLabel.AutoSize = true;
			this._mShowTimeLabel.Location = new System.Drawing.Point(12, 42);
			this._mShowTimeLabel.Name = "_mShowTimeLabel";
			this._mShowTimeLabel.Size = new System.Drawing.Size(170, 13);
			this._mShowTimeLabel.TabIndex = 1;
			this._mShowTimeLabel.Text = "Время показа уведомления, сек.:";
			// 
			// _mShowTime
			// 
			this._mShowTime.Location = new System.Drawing.Point(200, 40);
			this._mShowTime.Minimum = new decimal(1);
			this._mShowTime.Maximum = new decimal(3600);
			this._mShowTime.Name = "_mShowTime";
			this._mShowTime.Size = new System.Drawing.Size(60, 20);
			this._mShowTime.TabIndex = 2;
			// This designer default of 10 seconds lasts only until Load replaces it with the
			// configured value.
			this._mShowTime.Value = new decimal(10);
			// 
			// _mSaveButton
			// 
			this._mSaveButton.Location = new System.Drawing.Point(185, 75);
			this._mSaveButton.Name = "_mSaveButton";
			this._mSaveButton.Size = new System.Drawing.Size(75, 23);
			this._mSaveButton.TabIndex = 3;
			this._mSaveButton.Text = "Сохранить";
			this._mSaveButton.Click += new System.EventHandler(this._mSaveButton_Click);
			//
			// SettingsForm
			//
			this.AcceptButton = this._mSaveButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(272, 110);
			this.Controls.Add(this._mNotifyEnabled);
			this.Controls.Add(this._mShowTimeLabel);
			this.Controls.Add(this._mShowTime);
			this.Controls.Add(this._mSaveButton);
			// A fixed tool window cannot be resized, so the absolute control positions set above
			// keep their layout.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "SettingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Настройки mValneLix";
			// Load fires on first showing, after this method, so the configured values overwrite
			// the designer defaults.
			this.Load += new System.EventHandler(this.SettingsForm_Load);
			((System.ComponentModel.ISupportInitialize)(this._mShowTime)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
