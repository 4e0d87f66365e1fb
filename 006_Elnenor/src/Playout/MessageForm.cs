namespace Playout
{
    using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Threading;
	using Elnenor.Forms.Controls;
	using Elnenor.Forms;
	using FontResources;
	using Timer = System.Timers.Timer;
	
	/// <summary>
	/// Represents a message-box window.
	/// </summary>
	internal class MessageForm : ObmenoForm
	{
		// fields
		public struct ItemDetails
		{
			public string ItemStyle; // the css 
			public string ItemSubtitle;
			public string ItemDescription;
			public string ItemDuration;
			public string ItemStartTime;
			public string ItemEndTime;
			public string ItemStatus;
		}
		/// <summary>
		/// Shared by every instance; OnShown reads it, so values set through ApplyItemImages stay
		/// in force for each later dialog until replaced.
		/// </summary>
		private static ItemDetails itemDetails; // internal variable containing the needed values to fill the form instance 
		private static Image mainPanelImage = null; // the background image of the main panel 
		private static Image headerImage = null; // the background image of the header 
		/// <summary>
		/// Hides Form.BackgroundImage; ApplyLayout puts this image into the icon picture box, not
		/// behind the form.
		/// </summary>
		public static new Image BackgroundImage = null; // the image of the icon box 
		private static Image checkBoxImage = null; // the icon shown in the check box 
		/// <summary>
		/// Set to true when any button or the countdown closes a dialog while the check box is
		/// ticked; nothing in this class sets it back to false.
		/// </summary>
		public static bool IsDialogOpen = false;
		private ObmenoPanel mainPanel; // main panel 
		private ObmenoPanel bottomPanel; // bottom panel 
		private ObmenoTextBox messageTextBox; // The message box text 
		private Container components;
		private ObmenoButton okButton;
		private ObmenoButton noButton;
		private ObmenoButton cancelButton; // Buttons 
		private ObmenoPictureBox iconPictureBox; // the icon in the header 
		private ObmenoPanel headerPanel; // header area 
		private MessageBoxButtons messageButtons = MessageBoxButtons.OK;
		private MessageBoxDefaultButton defaultButtonChoice = MessageBoxDefaultButton.Button1;
		private string headerText = "";	 // the Header 
		private string customCaption = "";
		private ObmenoCheckBox doNotShowCheckBox; // don't show again checkbox 
		private Image iconImage; // the icon image 
		// timer countdown for auto-close 
		private Timer countdownTimer; // timer event. 
		/// <summary>
		/// Seconds left before the countdown closes the dialog; it is static, so all open dialogs
		/// share one counter.
		/// </summary>
		private static int openDialogCount; // static count variable 

		internal static int GetOpenDialogCount()
		{
			return openDialogCount;
		}
		internal static void SetOpenDialogCount(int count)
		{
			openDialogCount = count;
		}

		// constructors 
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		public MessageForm()
		{
			this.InitializeComponent();
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="okOnly">True if you want the dialog has only 'OK' button, other wize, false.</param>
		public MessageForm(string message, bool okOnly)
		{
			this.InitializeComponent();
			// okOnly false gives Yes/No, so the No button shows next to Yes.
			this.messageButtons = okOnly?MessageBoxButtons.OK:MessageBoxButtons.YesNo;
			this.LayoutButtons(this.messageButtons);
			this.ApplyLayout();
			this.messageTextBox.Text = message;
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
		/// <param name="okOnly">True if you want the dialog has only 'OK' button, other wize, false.</param>
		public MessageForm(string message, MessageBoxIcon icon, bool okOnly)
		{
			this.InitializeComponent();
			this.messageButtons = okOnly?MessageBoxButtons.OK:MessageBoxButtons.YesNo;
			this.LayoutButtons(this.messageButtons);
			this.ApplyLayout();
			this.messageTextBox.Text = message;
			if(icon==MessageBoxIcon.Error)this.headerText=ProductData.ProductNameShort + " - Error";
			else if(icon==MessageBoxIcon.Warning)this.headerText=ProductData.ProductNameShort + " - Warning";
			else this.headerText=ProductData.ProductNameShort + " - Information";
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
		/// <param name="showCheckBox">True if you want to display the 'do not show again' check box.</param>
		public MessageForm(string message, MessageBoxButtons buttons, bool showCheckBox)
		{
			this.InitializeComponent();
			this.messageButtons = buttons;
			this.LayoutButtons(this.messageButtons);
			this.ApplyLayout();
			this.messageTextBox.Text = message;
			this.doNotShowCheckBox.Visible = showCheckBox;
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
		/// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
		/// <param name="allowDoNotShow">True if you want to display the 'do not show again' check box.</param>
		public MessageForm(string message, MessageBoxIcon icon, MessageBoxButtons buttons, bool allowDoNotShow)
		{
			this.InitializeComponent();
			this.messageButtons = buttons;
			this.LayoutButtons(this.messageButtons);
			this.ApplyLayout();
			// The multi-line setting is made after ApplyLayout and before the text is set.
			this.messageTextBox.SingleLine = false;
			this.messageTextBox.Text = message;
			if(icon==MessageBoxIcon.Error)this.headerText=ProductData.ProductNameShort + " - Error"; 
			else if(icon==MessageBoxIcon.Warning)this.headerText=ProductData.ProductNameShort + " - Warning"; 
			else this.headerText=ProductData.ProductNameShort + " - Information"; 
			if(allowDoNotShow)
			{
				this.doNotShowCheckBox.Visible = true; 
				// A height of 215 leaves room for the check box row; ApplyLayout sets the size to
				// 540x300 first, so this has to come after it.
				this.Size = new System.Drawing.Size(this.Width, 215); 
			}
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="caption">Optional. A custom header you want to show instead of the default one.</param>
		/// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
		/// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
		/// <param name="settingKey">Optional. A non-empty key name shows the 'do not show again' check box.</param>
		public MessageForm(string message, string caption, MessageBoxIcon icon, MessageBoxButtons buttons, string settingKey)
		{
			this.InitializeComponent();
			this.messageButtons = buttons;
			this.LayoutButtons(this.messageButtons); 
			this.ApplyLayout(); 
			this.messageTextBox.SingleLine = false; 
			this.messageTextBox.Text = message;
			this.messageTextBox.ForeColor = Color.Black; 
			this.iconPictureBox.Visible = true;
			// A null caption falls back to the icon-based text; an empty caption is kept as it is.
			if(caption != null) this.customCaption = caption;
			else
			{
				if(icon==MessageBoxIcon.Error)this.customCaption=ProductData.ProductNameShort + " - Error"; 
				else if(icon==MessageBoxIcon.Warning)this.customCaption=ProductData.ProductNameShort + " - Warning"; 
				else this.customCaption=ProductData.ProductNameShort + " - Information"; 
			}
			// A null key also counts as non-empty and shows the check box; only "" hides it.
			if(settingKey != "")
			{
				this.doNotShowCheckBox.Visible = true; 
				this.Size = new System.Drawing.Size(this.Width, 215); 
			}		
			// The caption goes into customCaption, which ApplyLayout does not read, and
			// ApplyLayout already ran before this point.
			this.headerPanel.Update();
		}		
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
		/// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
		public MessageForm(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			this.InitializeComponent();
			this.messageButtons = buttons;
			// This overload makes the second button the default.
			this.defaultButtonChoice = MessageBoxDefaultButton.Button2;
			this.LayoutButtons(this.messageButtons);
			this.ApplyLayout();
			this.messageTextBox.Text = message;
			if(icon==MessageBoxIcon.Error)this.headerText=ProductData.ProductNameShort + " - Error"; 
			else if(icon==MessageBoxIcon.Warning)this.headerText=ProductData.ProductNameShort + " - Warning"; 
			else if(icon==MessageBoxIcon.Question)this.headerText=ProductData.ProductNameShort + " - Question"; 
			else this.headerText=ProductData.ProductNameShort + " - Information"; 
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
		/// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
		/// <param name="defaultButton">One of the System.Windows.Forms.MessageBoxDefaultButton values that specifies the default button for the message box.</param>
		public MessageForm(string message, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			this.InitializeComponent();
			this.messageButtons = buttons;
			this.defaultButtonChoice = defaultButton;
			this.LayoutButtons(this.messageButtons);
			this.ApplyLayout();
			this.messageTextBox.Text = message;
			if(icon==MessageBoxIcon.Error)this.headerText=ProductData.ProductNameShort + " - Error"; 
			else if(icon==MessageBoxIcon.Warning)this.headerText=ProductData.ProductNameShort + " - Warning"; 
			else if(icon==MessageBoxIcon.Question)this.headerText=ProductData.ProductNameShort + " - Question"; 
			else this.headerText=ProductData.ProductNameShort + " - Information"; 
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="caption">Optional. A custom header you want to show instead of the default one.</param>
		/// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
		/// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
		/// <param name="defaultButton">One of the System.Windows.Forms.MessageBoxDefaultButton values that specifies the default button for the message box.</param>
		public MessageForm(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			this.InitializeComponent();
			this.messageButtons = buttons;
			this.defaultButtonChoice = defaultButton;
			// The caption is stored before ApplyLayout because ApplyLayout reads headerText to
			// decide whether the header shows.
			this.headerText = caption;
			this.LayoutButtons(this.messageButtons);
			this.ApplyLayout();
			this.messageTextBox.Text = message;
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="caption">Optional. A custom header you want to show instead of the default one.</param>
		public MessageForm(string message, string caption)
		{
			this.InitializeComponent();
			this.headerText = caption;
			// messageButtons keeps its OK default, so only the OK button is laid out.
			this.ApplyLayout();
			this.messageTextBox.Text = message;
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="caption">Optional. A custom header you want to show instead of the default one.</param>
		/// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
		public MessageForm(string message, string caption, MessageBoxIcon icon)
		{
			this.InitializeComponent();
			// The caption argument is never used here; the header text comes from the icon alone.
			if(icon==MessageBoxIcon.Error)this.headerText=ProductData.ProductNameShort + " - Error"; 
			else if(icon==MessageBoxIcon.Warning)this.headerText=ProductData.ProductNameShort + " - Warning"; 
			else if(icon==MessageBoxIcon.Question)this.headerText=ProductData.ProductNameShort + " - Question"; 
			else this.headerText=ProductData.ProductNameShort + " - Information"; 
			this.ApplyLayout();
			this.messageTextBox.Text = message;
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="caption">Optional. A custom header you want to show instead of the default one.</param>
		/// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
		public MessageForm(string message, string caption, MessageBoxButtons buttons)
		{
			this.InitializeComponent();
			this.messageButtons = buttons;
			this.LayoutButtons(this.messageButtons);
			this.headerText = caption;
			this.ApplyLayout();
			this.messageTextBox.Text = message;
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="caption">Optional. A custom header you want to show instead of the default one.</param>
		/// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
		/// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
		public MessageForm(string message, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			this.InitializeComponent();
			this.messageButtons = buttons;
			this.LayoutButtons(this.messageButtons); 
			this.headerText = caption;
			this.ApplyLayout();
			this.messageTextBox.Text = message;
			this.iconPictureBox.Visible = true;
			// SystemIcons.ToBitmap makes a new bitmap each time, and this instance keeps it in
			// iconImage.
			if     (icon == MessageBoxIcon.Error    ) iconImage = SystemIcons.Error.ToBitmap();
			else if(icon == MessageBoxIcon.Warning  ) iconImage = SystemIcons.Warning.ToBitmap();
			else if(icon == MessageBoxIcon.Question ) iconImage = SystemIcons.Question.ToBitmap();
			else                                      iconImage = SystemIcons.Information.ToBitmap();
			iconPictureBox.Image = iconImage;
		}
		/// <summary>Initializes a new instance of MessageForm class.</summary>
		/// <param name="message">The message string to display in the message box.</param>
		/// <param name="caption">Optional. A custom header you want to show instead of the default one.</param>
		/// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
		/// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
		/// <param name="defaultButton">One of the System.Windows.Forms.MessageBoxDefaultButton values that specifies the default button for the message box.</param>
		/// <param name="settingKey">Optional. A non-empty key name shows the 'do not show again' check box.</param>
		public MessageForm(string message, string caption, MessageBoxIcon icon, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton, string settingKey)
		{
			this.InitializeComponent();
			this.messageButtons = buttons;
			this.defaultButtonChoice = defaultButton; 
			this.headerText = caption;
			// LayoutButtons is only reached through ApplyLayout here; ApplyLayout places the
			// buttons using the chosen messageButtons.
			this.ApplyLayout();
			this.messageTextBox.Text = message;
			this.iconPictureBox.Visible = true; 
			if     (icon == MessageBoxIcon.Error    ) iconImage = SystemIcons.Error.ToBitmap();
			else if(icon == MessageBoxIcon.Warning  ) iconImage = SystemIcons.Warning.ToBitmap();
			else if(icon == MessageBoxIcon.Question ) iconImage = SystemIcons.Question.ToBitmap();
			else                                      iconImage = SystemIcons.Information.ToBitmap();
			iconPictureBox.Image = iconImage;
			if(settingKey != "")
			{
				this.doNotShowCheckBox.Visible = true; 
				this.Size = new System.Drawing.Size(this.Width, 215); 
			}
		}
		
		// overriden method of dispose
		protected override void Dispose(bool disposing)
		{
			// The Container only holds components added to it; the child controls are disposed by
			// base.Dispose through the Controls collection.
			if(disposing) if(components != null) components.Dispose(); 
			base.Dispose(disposing);
		}
		/// <summary>
		/// Creates the controls and sets the form's base properties.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.mainPanel = new ObmenoPanel();
			this.bottomPanel = new ObmenoPanel();
			this.headerPanel = new ObmenoPanel();
			this.messageTextBox = new ObmenoTextBox();
			this.okButton = new ObmenoButton();
			this.noButton = new ObmenoButton();
			this.cancelButton = new ObmenoButton();
			this.iconPictureBox = new ObmenoPictureBox();
			this.doNotShowCheckBox = new ObmenoCheckBox();
			this.Controls.Add(this.iconPictureBox);
			this.Controls.Add(this.messageTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.noButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.doNotShowCheckBox);
			this.Controls.Add(this.headerPanel);
			this.Controls.Add(this.mainPanel);
			this.Controls.Add(this.bottomPanel);
			this.okButton.Click += new EventHandler(this.OnOkButtonClick);
			this.noButton.Click += new EventHandler(this.OnNoButtonClick);
			this.cancelButton.Click += new EventHandler(this.OnCancelButtonClick);
			this.KeyDown += new KeyEventHandler(this.OnFormKeyDown);
			this.Load += new EventHandler(this.OnFormLoad);
			this.CancelButton = null;
			this.AcceptButton = null;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 15F); 
			this.ClientSize = new System.Drawing.Size(540, 300); 
			this.ControlBox = false;
			this.Font = AppFonts.GetTitleFont();
			this.FormBorderStyle = FormBorderStyle.FixedDialog; 
			this.Icon = null; 
			this.MaximizeBox = false; 
			this.MinimizeBox = false; 
			this.Name = "CustomMsgBox"; 
			this.ShowInTaskbar = false; 
			this.StartPosition = FormStartPosition.CenterParent; 
			this.Text = "Message"; 
			this.AcceptButton = this.okButton;
			this.countdownTimer = new Timer(1); 
			this.countdownTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimerElapsed); 
			this.countdownTimer.Interval = 1000; 
		}
		/// <summary>
		/// Sets the images, docking and button layout of the instance.
		/// </summary>
		private void ApplyLayout()
		{
			// AutoScaleMode is set before the sizes below, so the 540x300 size and the 35x35 icon
			// are given in font-scaled units.
			AutoScaleMode = AutoScaleMode.Font; // set autoscale
			if(mainPanelImage != null) this.mainPanel.Image = mainPanelImage;
			if(headerImage != null) this.headerPanel.Image = headerImage;
			if(BackgroundImage != null) this.iconPictureBox.Image = BackgroundImage;
			if(checkBoxImage != null) this.doNotShowCheckBox.Image = checkBoxImage;
			System.Drawing.Size iconSize = new Size (35, 35);
			System.Drawing.Size formSize = new Size (540, 300);
			
			// Both panels are sent behind the other controls so they act as background and do not
			// cover the buttons.
			this.mainPanel.SendToBack(); this.bottomPanel.SendToBack(); // setting background order 
			DockStyle rightDock = DockStyle.Right; DockStyle leftDock = DockStyle.Left; // dockstyles 
			this.iconPictureBox.Size = iconSize; // set size 
			this.iconPictureBox.Dock = rightDock; // set dock 
			this.iconPictureBox.SizeMode = PictureBoxSizeMode.StretchImage; // in stretch mode 
			this.messageTextBox.Dock = DockStyle.Fill; this.messageTextBox.BringToFront(); this.okButton.BringToFront(); // the message fills the room the docked controls leave, under the OK button 
			this.cancelButton.DialogResult = DialogResult.Cancel; // set Cancel buttion 
			this.noButton.DialogResult = DialogResult.No; // set No buttion 
			this.okButton.DialogResult = (this.messageButtons == MessageBoxButtons.YesNo || this.messageButtons == MessageBoxButtons.YesNoCancel) ? DialogResult.Yes : DialogResult.OK; // set OK buttion, the Yes of a Yes/No dialog 
			this.cancelButton.Dock = leftDock; // set dock 
			this.noButton.Dock = leftDock; // set dock 
			// The check box is always hidden here; constructors that want it must make it visible
			// after this call.
			this.doNotShowCheckBox.Visible = false;
			this.doNotShowCheckBox.Dock = leftDock; // set dock 
			this.headerPanel.Visible = false; 
			this.cancelButton.Visible = true; // setting the 'Cancel' button show 
			this.noButton.Visible = true; // setting the 'No'  button show 
			// Cancel and No are first set visible, and then SetButtonVisibility hides the ones the
			// chosen buttons do not use.
			this.SetButtonVisibility(); // hide the buttons the given MessageBoxButtons don't use 
			this.LayoutButtons(this.messageButtons); // set up the layout of buttons by the given MessageBoxButtons
			// The header is shown whenever headerText is not null or not empty, which holds for
			// every value, so the header is always visible.
			this.headerPanel.Visible = (this.headerText != null || this.headerText != ""); // setting the 'Header label' visibility ON  
			if(!string.IsNullOrEmpty(this.headerText)) this.Text = this.headerText; // the caption, when one is given, is the window's title 
			this.doNotShowCheckBox.Text = Strings.Common.DonotShowTxt;
			// This resets any height a constructor set before; constructors that grow the form to
			// 215 must do so after calling ApplyLayout.
			this.Size = formSize; // set the form size 
			
			// if the application is localized to right-to-left 
			if(TranslationCentral.ApplicationDirection == RightToLeft.Yes) 
			{
				// In right-to-left mode the docks are mirrored, so Cancel and No move right and
				// the icon moves left.
				this.cancelButton.Dock = DockStyle.Right;
				this.noButton.Dock = DockStyle.Right; 
				this.iconPictureBox.Dock = DockStyle.Left;   			
			}
		}
		/// <summary>
		/// Applies the flat white-bordered style to every button in the given controls and their children.
		/// </summary>
		/// <param name="controls">The controls to style</param>
		public static void StyleControls(Control.ControlCollection controls)
		{
			// The test only guards against null, since the parameter type already matches.
			if(controls is Control.ControlCollection)
			{
				foreach(Control control in controls)
				{
					if(control is ObmenoButton)
					{
						ObmenoButton button = (ObmenoButton)control;
						button.FlatStyle = FlatStyle.Flat;
						button.FlatAppearance.BorderColor = Color.White;
						button.FlatAppearance.BorderSize = 1;
						button.ForeColor = Color.White;
						button.BackColor = Color.FromArgb(63, 139, 213);
					}
					// Recursion reaches buttons inside nested panels; the depth follows the depth
					// of the control tree.
					StyleControls(control.Controls);
				}
			}
		}	
		/// <summary>
		/// Sets the texts and images used by the next dialogs.
		/// </summary>
		public static void ApplyItemImages(ItemDetails details, Image panelImage, Image titleImage, Image boxImage)
		{
			// These values are static and reach every dialog built afterwards, not just the next
			// one.
			itemDetails = details; 
			mainPanelImage = panelImage; 
			headerImage = titleImage; 
			BackgroundImage = boxImage; 
		}
		/// <summary>
		/// Display the instance with the text in the given parameter only, with OK button.
		/// </summary>
		/// <param name="message">The window main text</param>
		public static DialogResult ShowMessage(string message)
		{
			// Null or empty messages show nothing and return DialogResult.None; every Show method
			// below does the same.
			if(message!=null && message!="") return new MessageForm(message,true).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowMessageWithIcon(string message, MessageBoxIcon icon, bool okOnly)
		{
			if(message!=null&&message!="") return new MessageForm(message,icon,okOnly).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowMessageWithButtons(string message, MessageBoxButtons buttons, bool showCheckBox)
		{
			if(message!=null&&message!="") return new MessageForm(message,buttons,showCheckBox).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowMessageWithIconAndButtons(string message, MessageBoxIcon icon, MessageBoxButtons buttons, bool allowDoNotShow)
		{
			if(message!=null&&message!="") return new MessageForm(message,icon,buttons,allowDoNotShow).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowMessageWithButtonsAndIcon(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			if(message!=null&&message!="") return new MessageForm(message,buttons,icon).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowMessageWithDefaultButton(string message, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			if(message!=null&&message!="") return new MessageForm(message,buttons,icon,defaultButton).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowCaptionedMessageWithDefaultButton(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			if(message!=null&&message!="") return new MessageForm(message,caption,buttons,icon,defaultButton).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowCaptionedMessage(string message, string caption)
		{
			if(message!=null&&message!="") return new MessageForm(message,caption).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowCaptionedMessageWithIcon(string message, string caption, MessageBoxIcon icon)
		{
			if(message!=null&&message!="") return new MessageForm(message,caption,icon).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowCaptionedMessageWithButtons(string message, string caption, MessageBoxButtons buttons)
		{
			if(message!=null&&message!="") return new MessageForm(message,caption,buttons).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowCaptionedMessageWithIconAndButtons(string message, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			if(message!=null&&message!="") return new MessageForm(message,caption,icon,buttons).ShowDialog();
			return DialogResult.None;
		}		
		public static DialogResult ShowCaptionedMessageWithDetails(string message, string caption, MessageBoxIcon icon, MessageBoxButtons buttons, string settingKey)
		{
			if(message!=null&&message!="") return new MessageForm(message,caption,icon,buttons,settingKey).ShowDialog();
			return DialogResult.None;
		}
		public static DialogResult ShowFullMessage(string message, string caption, MessageBoxIcon icon, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton, string settingKey)
		{
			if(message!=null&&message!="") return new MessageForm(message,caption,icon,buttons,defaultButton,settingKey).ShowDialog();
			return DialogResult.None;
		}		
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Item fields set by ApplyItemImages overwrite the button, header and message texts
			// after layout; null fields leave them unchanged.
			if(itemDetails.ItemStartTime != null ) this.noButton.Text = itemDetails.ItemStartTime;
			if(itemDetails.ItemDuration != null ) this.cancelButton.Text = itemDetails.ItemDuration;
			if(itemDetails.ItemEndTime != null ) this.okButton.Text = itemDetails.ItemEndTime;
			if(itemDetails.ItemSubtitle != null ) headerPanel.Text = itemDetails.ItemSubtitle;
			if(itemDetails.ItemDescription != null ) messageTextBox.Text = itemDetails.ItemDescription;
			if(itemDetails.ItemStyle != null ) CPublic.ExternalStyle.ApplyStyles(this, itemDetails.ItemStyle);
			// The status is appended each time the dialog is shown, e.g. "Message(On Air)".
			if(itemDetails.ItemStatus != null ) this.Text = this.Text+"("+itemDetails.ItemStatus+")";
		}
		/// <summary>
		/// Shows or hides the buttons according to the message box buttons
		/// </summary>
		private void SetButtonVisibility()
		{																																									 
			if(this.messageButtons == MessageBoxButtons.OK                ) 
			{
				this.cancelButton.Visible = false; 
				this.noButton.Visible = false; 
			}
			if(this.messageButtons == MessageBoxButtons.OKCancel          ) 
			{ 
				this.cancelButton.Visible = true; 
				this.noButton.Visible = false; 
			}
			if(this.messageButtons == MessageBoxButtons.YesNo             ) 
			{ 
				this.cancelButton.Visible = false; 
				this.noButton.Visible = true; 
			}
			if(this.messageButtons == MessageBoxButtons.YesNoCancel       ) 
			{ 
				this.cancelButton.Visible = true; 
				this.noButton.Visible = true; 
			}
			if(this.messageButtons == MessageBoxButtons.RetryCancel       ) 
			{ 
				this.cancelButton.Visible = true; 
				this.noButton.Visible = false; 
			}
			if(this.messageButtons == MessageBoxButtons.AbortRetryIgnore  ) 
			{ 
				this.cancelButton.Visible = false; 
				this.noButton.Visible = false; 
			}
		}
		/// <summary>
		/// Lays out the given buttons. </summary>
		/// <param name="buttons">MessageBoxButtons or Buttons counts</param>
		private void LayoutButtons(MessageBoxButtons buttons)
		{
			System.Drawing.Size buttonSize = new Size (75, 31);
			if(buttons == MessageBoxButtons.OK                )  
			{
				// With 75-wide buttons this is (75+11)*1.5 = 129, so OK sits at Width/2-129.
				double some = (buttonSize.Width+11)*1.5;
				this.okButton.Location = new Point(this.Width/2-(int)some, 257);
				this.okButton.Size = buttonSize;
			}
			if(buttons == MessageBoxButtons.OKCancel          )   
			{
				// This is (86*1.5)=129; the second button sits half that, 64, left of the centre.
				int some = (int)((buttonSize.Width + 11)*1.5 );
				this.cancelButton.Location = new Point(this.Width/2-some,257);
				this.cancelButton.Size=buttonSize;
				this.okButton.Location= new Point(this.Width/2-(int)(some/2),257);
				this.okButton.Size=buttonSize;
			}
			if(buttons == MessageBoxButtons.YesNo             )   
			{
				int some = (int)((buttonSize.Width + 11)*1.5 );
				this.noButton.Location=new Point(this.Width/2-some,257);
				this.noButton.Size = buttonSize;
				this.okButton.Location = new Point(this.Width/2-(int)(some/2),257);
				this.okButton.Size = buttonSize;
			}
			if(buttons == MessageBoxButtons.YesNoCancel       )  
			{
				// This is 86*2=172, so the buttons sit at centre-172, centre-86 and centre+86.
				int some = (buttonSize.Width + 11)*2; 
				this.noButton.Location = new Point(this.Width/2-some,257);
				this.noButton.Size = buttonSize;
				this.okButton.Location = new Point(this.Width/2-(int)(some/2),257);
				this.okButton.Size = buttonSize;
				this.cancelButton.Location = new Point(this.Width/2+(int)(some/2),257);
				this.cancelButton.Size = buttonSize;
			}
			if(buttons == MessageBoxButtons.RetryCancel       )  
			{
				int some = (buttonSize.Width+11)*2; 
				this.okButton.Location = new Point(this.Width/2-some,257);
				this.okButton.Size = buttonSize;
				this.cancelButton.Location = new Point(this.Width/2-some/2,257);
				this.cancelButton.Size = buttonSize;
			}
			if(buttons==MessageBoxButtons.AbortRetryIgnore  )   
			{
				// This is 86*3=258 to the left of the centre; only OK is placed.
				int some = (buttonSize.Width+11)*3; 
				this.okButton.Location = new Point(this.Width/2-some,257);
				this.okButton.Size = buttonSize;
			}
		}
		void OnOkButtonClick(object sender, EventArgs e)
		{
			try
			{
				// The result comes from the clicked button's own DialogResult, which ApplyLayout
				// set to OK (Yes in a Yes/No dialog), No or Cancel.
				this.DialogResult = ((Button)sender).DialogResult;
				if(this.doNotShowCheckBox.Checked) IsDialogOpen = true;
				this.Close();
			}
			catch{}
		}
		void OnNoButtonClick(object sender, EventArgs e)
		{
			try 
			{
				this.DialogResult = ((Button)sender).DialogResult;
				if(this.doNotShowCheckBox.Checked) IsDialogOpen = true;
				this.Close();
			}
			catch{}
		}
		void OnCancelButtonClick(object sender, EventArgs e)
		{
			try
			{
				this.DialogResult = ((Button)sender).DialogResult;
				if(this.doNotShowCheckBox.Checked) IsDialogOpen = true;
				this.Close();
			}
			catch{}
		}
		void OnFormKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch(e.KeyValue)
			{
				case (int) Keys.Escape:
				case (int) Keys.Left :
				{
					// Escape and Left both close with No, whatever buttons are shown.
					DialogResult = DialogResult.No;
					Close();
					break;
				}
				case (int) Keys.F4  :
				{		
					// F4 is marked handled so this handler takes no action for it.
					e.Handled = true;
					break;
				}
				case (int) Keys.Right:
				{
					// Right closes with Yes, whatever buttons are shown.
					DialogResult = DialogResult.Yes;
					Close();
					break;
				}
			}
		}
		void OnFormLoad(object sender, EventArgs e)
		{
			// The check-box image loads once and is cached statically for all later dialogs.
			if(checkBoxImage == null)
			{
				// Reads the embedded "msg.ico" resource scoped to MessageForm's namespace; if the
				// resource is missing this throws during Load.
				checkBoxImage = new Icon(typeof(MessageForm), "msg.ico").ToBitmap();
				doNotShowCheckBox.Image = checkBoxImage;
			}
		}
		/// <summary>
		/// System.Timers raises Elapsed on a pool thread, not the UI thread; the catch swallows any
		/// failure from touching controls here.
		/// </summary>
		void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				if(e.SignalTime != null)
				{
					if(openDialogCount > 0)
					{
						// Each tick takes one from the shared count and shows the new value, e.g.
						// 3 ticks give "2", "1", "0", and the tick after that closes as the OK button does.
						countdownTimer.Start();
						openDialogCount--;
						okButton.Text = (String.Format("Hide   ({0}) Sec", openDialogCount));
					}
					else
					{
						countdownTimer.Stop();
						this.DialogResult = ((Button)okButton).DialogResult;
						if(this.doNotShowCheckBox.Checked) IsDialogOpen = true;
						this.Close();
					}
				}
			}
			catch{}
		}
	}
}
