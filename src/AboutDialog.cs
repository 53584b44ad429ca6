/*
 * A tab page that shows the product name and version, credits, contributors, contact links and the
 * license text. Its controls are built only the first time the tab becomes visible. The two link
 * labels hand a mailto or web address to the shell to open.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace Stalker_Mod_Manager
{
    class AboutDialog : TabPage
    {
        public AboutDialog() : base(Localizer.Strings[17])
        {
            
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // The flag makes the build run once; without it every later show would add a second
            // content layout to Controls.
            if (!_isLoaded && Visible)
            {
                InitializeComponent();
                _isLoaded = true;
            }

            base.OnVisibleChanged(e);
        }

        private void InitializeComponent()
        {
            _contactLayout = new TableLayoutPanel();
            _contentLayout = new TableLayoutPanel();
            _contributorsText = new Label();
            _copyrightText = new Label();
            _creditsText = new Label();
            _emailLink = new LinkLabel();
            _emailText = new Label();
            _homeLink = new LinkLabel();
            _homeText = new Label();
            _licenseTitleText = new Label();
            _titleText = new Label();
            _contactLayout.SuspendLayout();
            _contentLayout.SuspendLayout();
            SuspendLayout();
            _creditsText.AutoSize = true;
            _creditsText.Margin = new Padding(0, 0, 0, 12);
            _creditsText.Text = Localizer.Strings[0] + "\r\n• Cake3 © 1999-2007 Chris Doe\r\n• Menees diff © 2002 Pat Rowe\r\n• Nemerle language © 2003-2006 The University of Wroclaw";
            _contributorsText.AutoSize = true;
            _contributorsText.Margin = new Padding(0, 0, 0, 12);
            _contributorsText.Text = Localizer.Strings[1] + "\r\n• [tester]\r\n• Marco \"Helper\" Verdi\r\n• Czech Translators Community\r\n• user_fox\r\n• Spanish Translators Community";
            _contactLayout.AutoSize = true;
            _contactLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _contactLayout.Margin = new Padding(0, 0, 0, 12);
            _contactLayout.Controls.Add(_homeText, 0, 0);
            _contactLayout.Controls.Add(_homeLink, 1, 0);
            _contactLayout.Controls.Add(_emailText, 0, 1);
            _contactLayout.Controls.Add(_emailLink, 1, 1);
            _contentLayout.AutoSize = true;
            _contentLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _contentLayout.AutoScroll = true;
            _contentLayout.Dock = DockStyle.Fill;
            _contentLayout.Padding = new Padding(12);
            _contentLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _contentLayout.Controls.Add(_titleText, 0, 0);
            _contentLayout.Controls.Add(_creditsText, 0, 1);
            _contentLayout.Controls.Add(_contributorsText, 0, 2);
            _contentLayout.Controls.Add(_contactLayout, 0, 3);
            _contentLayout.Controls.Add(_licenseTitleText, 0, 4);
            _contentLayout.Controls.Add(_copyrightText, 0, 5);
            _copyrightText.AutoSize = true;
            _copyrightText.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom)
                        | (AnchorStyles.Left | AnchorStyles.Right));
            _copyrightText.Margin = new Padding(0, 0, 0, 12);
            _copyrightText.Text = "Copyright (c) 2007, Sam Writer\r\n\r\nAll rights reserved.\r\n\r\nRedistribution and use in source and binary forms, with or without modification, are permitted provided that the following conditions are met:\r\n\r\n• Redistributions of source code must retain the above copyright notice, this list of conditions and the following disclaimer.\r\n• Redistributions in binary form must reproduce the above copyright notice, this list of conditions and the following disclaimer in the documentation and/or other materials provided with the distribution.\r\n• The name of Smart Mod Manager and its contributors may not be used to endorse or promote products derived from this software without specific prior written permission.\r\n\r\nTHIS SOFTWARE IS PROVIDED BY THE COPYRIGHT HOLDERS AND CONTRIBUTORS \"AS IS\" AND ANY EXPRESS OR IMPLIED WARRANTIES, INCLUDING, BUT NOT LIMITED TO, THE IMPLIED WARRANTIES OF MERCHANTABILITY AND FITNESS FOR A PARTICULAR PURPOSE ARE DISCLAIMED. IN NO EVENT SHALL THE COPYRIGHT OWNER OR CONTRIBUTORS BE LIABLE FOR ANY DIRECT, INDIRECT, INCIDENTAL, SPECIAL, EXEMPLARY, OR CONSEQUENTIAL DAMAGES (INCLUDING, BUT NOT LIMITED TO, PROCUREMENT OF SUBSTITUTE GOODS OR SERVICES; LOSS OF USE, DATA, OR PROFITS; OR BUSINESS INTERRUPTION) HOWEVER CAUSED AND ON ANY THEORY OF LIABILITY, WHETHER IN CONTRACT, STRICT LIABILITY, OR TORT (INCLUDING NEGLIGENCE OR OTHERWISE) ARISING IN ANY WAY OUT OF THE USE OF THIS SOFTWARE, EVEN IF ADVISED OF THE POSSIBILITY OF SUCH DAMAGE.";
            _emailLink.AutoSize = true;
            _emailLink.Margin = new Padding(0);
            _emailLink.Text = "support@modtool.example";
            _emailLink.LinkClicked += _emailLink_LinkClicked;
            _emailText.AutoSize = true;
            _emailText.Text = Localizer.Strings[2];
            _emailText.Margin = new Padding(0, 0, 4, 0);
            _homeLink.AutoSize = true;
            _homeLink.Margin = new Padding(0);
            _homeLink.Text = "http://www.modtool.example";
            _homeLink.LinkClicked += _homeLink_LinkClicked;
            _homeText.AutoSize = true;
            _homeText.Text = Localizer.Strings[55];
            _homeText.Margin = new Padding(0, 0, 0, 0);
            _licenseTitleText.Text = Localizer.Strings[56];
            _licenseTitleText.AutoSize = true;
            _licenseTitleText.Margin = new Padding(0, 0, 0, 12);
            Experience.MakeDialogMain(_licenseTitleText);
            _titleText.Text = String.Format("{0} {1}", System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ProductVersion);
            _titleText.AutoSize = true;
            _titleText.Margin = new Padding(0, 0, 0, 12);
            Experience.MakeDialogMain(_titleText);
            BackColor = SystemColors.Window;
            Controls.Add(_contentLayout);
            _contactLayout.ResumeLayout(false);
            _contentLayout.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }
        private bool _isLoaded = false;

        private TableLayoutPanel _contactLayout;
        private TableLayoutPanel _contentLayout;
        private Label _contributorsText;
        private Label _copyrightText;
        private Label _creditsText;
        private LinkLabel _emailLink;
        private Label _emailText;
        private LinkLabel _homeLink;
        private Label _homeText;
        private Label _licenseTitleText;
        private Label _titleText;

        /// <summary>
        /// Process.Start passes the mailto address to the shell, which opens whatever mail handler
        /// is registered.
        /// </summary>
        private void _emailLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("mailto:support@modtool.example");
        }

        private void _homeLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.modtool.example/");
        }
    }
}
