/*
 * Shows a full-page message with an Exit or Next button, an optional image and an optional extra
 * action button. InitWithLink does the layout and the other two Init methods feed it. If
 * MainHelper.ParseMessageWithLink finds link text in the message, the text is split into a before
 * part, a clickable hyperlink and an after part. Otherwise it is shown as plain text. The message
 * length picks either a large light heading style or normal body text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using InstallerUIEngine;
using InstallerWPFUI.Helpers;

namespace InstallerWPFUI
{
    public partial class PageMessage : UserControl
    {
        public enum ButtonType { Exit, Next }
        public event RoutedEventHandler onExitClick = null;
        public event RoutedEventHandler onActionClick = null;
        WorkingHyperlink link;

        public PageMessage()
        {
            InitializeComponent();
            // Hidden, not Collapsed, so the button keeps its layout space until
            // InitWithActionButton shows it.
            btnAction.Visibility = Visibility.Hidden;
            btnExit.Click += new RoutedEventHandler(btnExit_Click);
            btnAction.Click += new RoutedEventHandler(btnAction_Click);
        }

        /// <summary>
        /// Forwards the original sender and args, unlike the exit handler, which passes this page
        /// and null.
        /// </summary>
        void btnAction_Click(object sender, RoutedEventArgs e)
        {
            if (onActionClick != null)
            {
                onActionClick(sender, e);
            }
        }

        /// <summary>
        /// The URL is parsed into an absolute Uri only when the message contains link text. The
        /// plain branch never uses it.
        /// </summary>
        public void InitWithLink(string message, string url, ButtonType buttonType, bool showImage)
        {
            string[] linkParts;
            string linkText;

            bool isLink = MainHelper.ParseMessageWithLink(message, out linkParts, out linkText);

            if (isLink)
            {
                this.tbMessage.Inlines.Clear();
                // linkParts holds the text before the link at index 0 and the text after it at
                // index 1.
                this.tbMessage.Inlines.Add(new Run(linkParts[0]));

                link = new WorkingHyperlink();
                link.Style = (Style)Resources.MergedDictionaries[0]["hyperlinkUnderline"];
                link.NavigateUri = new Uri(url);
                TextBlock tb = new TextBlock();
                tb.Text = linkText;
                tb.FontSize = 16;
                link.Inlines.Add(tb);
                this.tbMessage.Inlines.Add(link);
                this.tbMessage.Inlines.Add(new Run(linkParts[1]));
            }
            else
            {
                this.tbMessage.Text = message;
            }
            switch (buttonType)
            {
                case ButtonType.Exit:
                    {
                        this.btnExit.Content = "Exit";
                        break;
                    }
                case ButtonType.Next:
                    {
                        this.btnExit.Content = InstallerUIEngine.Properties.Resources.nextButtonContent;
                        break;
                    }
            }
            image.Visibility = showImage ? Visibility.Visible : Visibility.Collapsed;
            // Short plain messages become a heading. A 20-character message gets 34pt Segoe UI
            // Light, while a 34-character one or any message with a link gets 16pt Segoe UI. The
            // length counts the raw message, so any link markup counts too.
            if (message.Length > 33 || isLink)
            {
                tbMessage.FontSize = 16;
                tbMessage.FontFamily = new FontFamily("Segoe UI");
            }
            else
            {
                tbMessage.FontSize = 34;
                tbMessage.FontFamily = new FontFamily("Segoe UI Light");
            }
            // Without an image the text centers. Otherwise the alignment is left as it is.
            if (!showImage)
            {
                tbMessage.TextAlignment = TextAlignment.Center;
            }
        }

        public void Init(string message, ButtonType buttonType, bool showImage)
        {
            InitWithLink(message, "", buttonType, showImage);
        }

        public void InitWithActionButton(string message, string actionButtonText, ButtonType buttonType, bool showImage)
        {
            btnAction.Content = actionButtonText;
            btnAction.Visibility = Visibility.Visible;
            // Silver restyling makes the action button the visually primary one. It runs before
            // InitWithLink, so the button labels set there still apply.
            btnExit.Style = (Style)Resources.MergedDictionaries[0]["buttonSilver"];
            InitWithLink(message, String.Empty, buttonType, showImage);
        }

        void btnExit_Click(object sender, RoutedEventArgs e)
        {
            if (onExitClick != null)
            {
                onExitClick(this, null);
            }
        }
    }
}
