/*
 * Builds Windows toast notifications from a news XML file and shows them, or runs a
 * download-and-start action that the same file describes. ShowToast_ProductNews calls OpenNewsFile
 * to find the ProductNews element whose GUID matches, reads its Template and passes the node on.
 * The icon template builder then collects the title and icon with FindCultureDependentFieldValue,
 * the body with AddContent and the buttons with CreateButtons, and hands the result to
 * ShowTheToast. Most text read from the file goes through LocalizeString, which uses two lazily
 * cached string-table documents, and through Placeholders.Translate. The culture is fixed in the
 * constructor, and every lookup of a language element depends on it.
 */
using Microsoft.QueryStringDotNET;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Linq;
using System.Drawing;
using System.Windows.Threading;
using System.Threading;
using System.Security.AccessControl;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Input;
using Windows.UI.Notifications;
using DesktopNotifications;

namespace NotificationServer_Local
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// String table for the user's culture. LocalizeString loads it on first use; if the load
        /// fails the field stays null, so the next call tries the load again.
        /// </summary>
        private XmlDocument GLanguageDefCfgDoc;
        /// <summary>
        /// Fallback en-US string table. LocalizeString loads it the first time a key is missing
        /// from the user's table, under the same retry-on-null rule.
        /// </summary>
        private XmlDocument GEnUSLanguageDefCfgDoc;
        /// <summary>
        /// Static and shared by SaveImageToDisk and DownloadImageToDisk. Whichever of the two runs
        /// first in the process cleans its own folder and sets the flag, so the other one then
        /// skips cleanup.
        /// </summary>
        private static bool _hasPerformedCleanup;

        /// <summary>
        /// OpenNewsFile compares these ids, as exact text, with the GUID child of a ProductNews
        /// element; TestAll uses the first five.
        /// </summary>
        const string SWUPDATE_PRODUCTNEWS_GUID = "052832D8-FE44-4CD2-B975-180064F0C4D2";
        const string LOGMESSAGE_PRODUCTNEWS_GUID = "FEECE87B-66BA-49EC-B993-113968F48109";
        const string DRIVERCRASH_PRODUCTNEWS_GUID = "34108076-4EB0-4F7B-ACCC-0C17F8EEF5BF";
        const string UACCONFLICT_PRODUCTNEWS_GUID = "56601701-DD61-41CE-9E80-D164112184B9";
        const string LOWBATTERY_PRODUCTNEWS_GUID = "D6B99C35-3175-4818-B2A7-A6BE787723C4";
        const string FWUPGRADE_PRODUCTNEWS_CLASSGUID = "49B69F8F-37C4-4C22-A65A-9CD45E081B97";
        const string NEW3DXDEVICE_UPGRADEAVAILABLE_PRODUCTNEWS_CLASSGUID = "22DCE0B9-846C-49AF-B8B0-E75ECB043308";
        const string NEW3DXDEVICE_NOUPGRADEAVAILABLE_PRODUCTNEWS_CLASSGUID = "19A19074-4031-4E99-8E9D-928CECB44A03";
        const string NOLONGERRECOGNIZED_PRODUCTNEWS_CLASSGUID = "070790D7-6619-42FF-832D-55E63E94B9B8";

        public MainWindow()
        {
            // Runs before InitializeComponent so that the thread UI culture, which later selects
            // the language elements in news files, is already settled. Hide keeps the window out
            // of sight; the object is used only to build toasts.
            CheckCulturePreference();
            InitializeComponent();
            Hide();
        }

        //
        // Used for testing using any given culture with "3DxNS_Local /test XX-XX", e.g. 3DxNS_Local /test "en-US".
        //
        public MainWindow(string culture)
        {
            // An unknown culture name makes the CultureInfo constructor throw. Global.xml is not
            // read here, but LocalizeString still prefers the culture from Global.xml when it
            // picks a string-table file, so test strings may come from that table.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            Properties.Resources.Culture = new CultureInfo(culture);
            InitializeComponent();
            Hide();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing the window ends the whole process with exit code 0, including any toast
            // activation still being waited for.
            Environment.Exit(0);
        }

        // Fetches the current user culture from the Global.xml file and returns the full string that has both language and culture, such as en-US.
        // Global.xml should be readable always. If not, an empty string is returned.
        private string GetUserGlobalCultureFull()
        {
            // The file sits in the user's roaming ApplicationData folder, so each Windows user can
            // have a different culture.
            string documentFileName = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"dravaNo\3DxWare\Cfg\Global.xml");

            XmlDocument doc = new XmlDocument();

            // Up to four attempts. An IOException, such as the file being written at that moment,
            // waits 250 ms and retries. Any other failure, such as malformed XML, returns "" at
            // once.
            for (int tries = 0; tries < 4; tries++)
            {
                try
                {
                    doc.Load(documentFileName);
                }
                catch (IOException)
                {
                    System.Threading.Thread.Sleep(250);
                    continue;
                }
                catch (Exception e)
                {
                    Log.Message($"GetUserGlobalCultureFull: Error opening file ({documentFileName}) err: {e.ToString()}\n");
                    // Unable to open the Global.xml file, then just return an empty string.
                    return "";
                }
                // Reached only after a load succeeds; it stops the retries.
                break;
            }

            // After four IOExceptions the document was never loaded and has no root, so this check
            // turns that case into an empty result.
            if (doc.DocumentElement == null)
            {
                return "";
            }

            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(doc.NameTable);
            // "//" searches at any depth, and the first Settings/Culture match is used, e.g. text
            // "de-DE".
            XmlNode node = doc.DocumentElement.SelectSingleNode("//Settings/Culture", namespaceManager);
            if (node != null)
            {
                return node.InnerText;
            }

            return "";
        }

        // Fetches the current user culture from the Global.xml file and returns the first two  letters for the language, such as en, de, etc
        // Global.xml should be readable always. If not, an empty string is returned.
        private string GetUserGlobalCulture()
        {
            string res = GetUserGlobalCultureFull();

            if (res.Length > 0)
            {
                // Keeps only the language part: "de-DE" gives "de", which CultureInfo accepts as a
                // neutral culture.
                return res.Substring(0, 2);
            }

            return "";
        }

        // The user culture is taken from the Global.xml file when it defines one; otherwise the current culture is kept.
        private void CheckCulturePreference()
        {
            // From the Global.xml file. This defines the culture for other 3dxware modules, so, going with it for the notifications as well.

            string culture = GetUserGlobalCulture();

            // An empty result means no preference was found; the thread keeps the culture it
            // already had.
            if (culture.Length > 0)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                Properties.Resources.Culture = new System.Globalization.CultureInfo(culture);
            }

            return;
        }

        private void Toast_Dismissed(ToastNotification sender, Windows.UI.Notifications.ToastDismissedEventArgs args)
        {
            Log.Message("Toast_Dismissed called\n");
            // Only timeout and user cancel hide the toast. Any other dismissal reason is logged
            // and nothing more happens.
            if (args.Reason == Windows.UI.Notifications.ToastDismissalReason.TimedOut ||
                args.Reason == Windows.UI.Notifications.ToastDismissalReason.UserCanceled)
            {
                ToastNotificationManager.CreateToastNotifier().Hide(sender);
            }
        }

        /// <summary>
        /// Creates the action buttons for the toast.
        /// Different notifications have a different number and type of buttons
        /// </summary>
        public ToastActionsCustom CreateButtons(XmlNode productNewsNode, XmlNamespaceManager namespaceManager, Placeholders ph, string toastTag, string toastGroup)
        {
            // Returned even after an exception, so a toast can end up with only the buttons added
            // before the failure.
            ToastActionsCustom ta = new ToastActionsCustom();

            try
            {
                XmlNode cultureNode;

                // Language lookup order, also used by AddContent and
                // FindCultureDependentFieldValue: a child named by the two-letter language (e.g.
                // "de"), then "en", then the ProductNews node itself.
                cultureNode = productNewsNode.SelectSingleNode(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, namespaceManager);

                if (cultureNode == null)
                {
                    cultureNode = productNewsNode.SelectSingleNode("en", namespaceManager);
                }

                if (cultureNode == null)
                {
                    cultureNode = productNewsNode;
                }

                // Only direct Button children of the chosen language node are used, in document
                // order.
                var buttons = cultureNode.SelectNodes("Button");

                // Each Insert uses the next index, so buttons keep the order in which they appear
                // in the file.
                int btnIndex = 0;
                foreach (XmlNode node in buttons)
                {
                    // A Label with no Label child throws here. The label is localized first, so a
                    // string-table key is replaced before the {…} placeholders in its value are
                    // filled.
                    string nodeText = node.SelectSingleNode("Label").InnerText;
                    nodeText = LocalizeString(nodeText);
                    nodeText = ph.Translate(nodeText);

                    XmlNode actionNode = node.SelectSingleNode("Action");

                    // Default to an OpenURL button
                    if (actionNode.Attributes.Count == 0)
                    {
                        // Legacy form: an Action with no attributes and an OpenURL child gives two
                        // buttons, a link and a dismiss button. With no OpenURL child this Button
                        // adds nothing.
                        XmlNode urlNode = actionNode.SelectSingleNode("OpenURL");
                        if (urlNode != null)
                        {
                            string nodeUrl = urlNode.InnerText;
                            // Unlike the label, placeholders are filled before localizing here, so
                            // a URL such as "{SomeKey}" is translated first and its result is then
                            // looked up as a key.
                            nodeUrl = ph.Translate(nodeUrl);
                            nodeUrl = LocalizeString(nodeUrl);
                            ToastButton button = new ToastButton(nodeText, nodeUrl);
                            button.ActivationType = ToastActivationType.Protocol;
                            ta.Buttons.Insert(btnIndex++, button);

                            string dismissText = LocalizeString("STR_NOTIFICATION_Dismiss");
                            QueryString queryString2 = new QueryString();
                            // The dismiss button carries action=dismiss plus this toast's tag and
                            // group, so the foreground activation can tell which toast was
                            // answered.
                            queryString2.Add("action", "dismiss");
                            queryString2.Add("tag", toastTag);
                            queryString2.Add("group", toastGroup);

                            // Because the toast is being automatically dismissed in the toast creation, we don't need a handler to do the dismissing
                            ToastButton buttonDismiss = new ToastButton(dismissText, queryString2.ToString());
                            buttonDismiss.ActivationType = ToastActivationType.Foreground;
                            ta.Buttons.Insert(btnIndex++, buttonDismiss);
                        }
                    }
                    else
                    {
                        // Specified button type
                        string actionType = actionNode.Attributes["type"].InnerText;
                        // Typed form: an Action with attributes must have a "type" attribute, or
                        // the read above throws and the catch ends the loop. Type values other
                        // than the two cases below add no button.
                        switch (actionType)
                        {
                            case "Activation":
                                string actionName = actionNode.SelectSingleNode("Activation").InnerText;
                                QueryString queryString = new QueryString();
                                // Activation buttons send the action name from the file together
                                // with tag and group, in the same query form as the dismiss
                                // button.
                                queryString.Add("action", actionName);
                                queryString.Add("tag", toastTag);
                                queryString.Add("group", toastGroup);

                                ToastButton buttonActivation = new ToastButton(nodeText, queryString.ToString());
                                buttonActivation.ActivationType = ToastActivationType.Foreground;
                                ta.Buttons.Insert(btnIndex++, buttonActivation);
                                break;
                            case "OpenURL":
                                // The typed OpenURL form reads a URL child, not OpenURL, and
                                // unlike the legacy form it adds no dismiss button.
                                string urlString = actionNode.SelectSingleNode("URL").InnerText;
                                urlString = ph.Translate(urlString);
                                urlString = LocalizeString(urlString);
                                ToastButton buttonUrl = new ToastButton(nodeText, urlString);
                                buttonUrl.ActivationType = ToastActivationType.Protocol;
                                ta.Buttons.Insert(btnIndex++, buttonUrl);
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Message($"CreateButtons: Exception: {e.ToString()}\n");
            }

            return ta;
        }


        /// <summary>
        ///   <para>Handles the 'Content' and 'Image' and 'WebImage' tags</para>
        /// </summary>
        public void AddContent(XmlNode productNewsNode, XmlNamespaceManager namespaceManager, Placeholders ph, ref ToastContent toastContent)
        {
            // A ProductNews without a GUID child throws here; no catch is made in this method, so
            // the caller's catch handles it. The GUID names the image folder used by
            // DownloadImageToDisk.
            string guid = productNewsNode.SelectSingleNode("GUID", namespaceManager).InnerText;
            // The caller has already put the title text in this list, so every item added here
            // comes after the title.
            var children = toastContent.Visual.BindingGeneric.Children;
            XmlNode cultureNode;

            cultureNode = productNewsNode.SelectSingleNode(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, namespaceManager);

            if (cultureNode == null)
            {
                cultureNode = productNewsNode.SelectSingleNode("en", namespaceManager);
            }

            if (cultureNode == null)
            {
                cultureNode = productNewsNode;
            }

            // Every child is visited in document order, so the toast body follows the order in the
            // file. Names other than the three cases, such as Title, Icon or Button, are skipped.
            var contents = cultureNode.ChildNodes;

            foreach (XmlNode node in contents)
            {
                switch (node.Name)
                {
                    case "Content":
                        {
                            string nodeText = node.InnerText;
                            nodeText = LocalizeString(nodeText);
                            nodeText = ph.Translate(nodeText);
                            children.Add(new AdaptiveText()
                            {
                                Text = nodeText
                            });
                            break;
                        }
                    case "WebImage":
                        {
                            string imagePath = node.InnerText;
                            imagePath = LocalizeString(imagePath);
                            imagePath = ph.Translate(imagePath);
                            // A failed download gives "", and the image is still added with that
                            // empty source.
                            string localImageUrl = DownloadImageToDisk(imagePath, guid);
                            children.Add(new AdaptiveImage()
                            {
                                Source = localImageUrl,
                            });
                            break;
                        }
                    case "Image":
                        {
                            string imagePath = node.InnerText;
                            imagePath = LocalizeString(imagePath);
                            imagePath = ph.Translate(imagePath);
                            // A plain Image is used as the source without downloading or checking
                            // that the file exists.
                            children.Add(new AdaptiveImage()
                            {
                                Source = imagePath,
                            });
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Entry point for every request from App and TestAll. useUniqueToastGUID matters only on
        /// the icon template path.
        /// </summary>
        public void ShowToast_ProductNews(string guid, string filename, Placeholders ph, bool useUniqueToastGUID = false)
        {
            string Template = "Unknown Template";
            XmlDocument doc = null;
            XmlNamespaceManager namespaceManager = null;
            XmlNode productNewsNode = null;

            Log.Message($"ShowToast_ProductNews: guid={guid}, filename={filename}\n");

            // OpenNewsFile fills the four ref variables. It returns false both when the file is
            // missing and when no ProductNews has this GUID; the log text below covers both cases.
            if (!OpenNewsFile(filename, guid, ref doc, ref namespaceManager, ref productNewsNode, ref Template))
            {
                Log.Message("ShowToast_ProductNews: news file does not exist\n");
                return;
            }

            Log.Message($"ShowToast_ProductNews: Template={Template}\n");

            switch (Template)
            {
                // "SWUpdate" is built exactly like the generic icon, title, content and button
                // template.
                case "IconTitleContentImageButton":
                case "SWUpdate":
                    ShowToast_IconTitleContentImageButton_Tmpl(filename, productNewsNode, namespaceManager, ph, useUniqueToastGUID);
                    break;
                case "DownloadFile":
                    // This template shows no toast; it downloads a file and may start a program.
                    Perform_DownloadFile(filename, productNewsNode, doc, namespaceManager);
                    break;
                default:
                    Log.Message($"ShowToast_ProductNews: Invalid Template: {Template}\n");
                    break;
            }
        }

        /// <summary>
        /// Display one of the many toast that support this template
        /// </summary>
        private void ShowToast_IconTitleContentImageButton_Tmpl(string filename, XmlNode productNewsNode, XmlNamespaceManager namespaceManager, Placeholders ph, bool useUniqueToastGUID = false)
        {
            // Empty defaults keep the length checks below valid when a field is missing from the
            // file.
            string webIcon = "";
            string icon = "";
            string title = "";
            try
            {
                // Verify entries
                if (productNewsNode == null)
                {
                    Log.Message($"ShowToast_IconTitleContentImageButton_Tmpl: productNewsNode not found in News file ({filename})\n");
                    return;
                }
                XmlNode guidNode = productNewsNode.SelectSingleNode("GUID", namespaceManager);
                if (guidNode == null)
                {
                    Log.Message($"ShowToast_IconTitleContentImageButton_Tmpl: productNewsNode.GUID not found in News file ({filename})\n");
                    return;
                }
                string toastGUID = guidNode.InnerText;
                string toastTag;
                // A fresh GUID as the tag gives each call its own toast. Otherwise the tag is the
                // news GUID, and a new toast with the same tag and group replaces the earlier one
                // in the notification center.
                if (useUniqueToastGUID)
                {
                    toastTag = System.Guid.NewGuid().ToString();
                }
                else
                {
                    toastTag = toastGUID;
                }
                string toastGroup;
                // With no ToastGroup element the tag is also used as the group.
                XmlNode toastGroupNode = productNewsNode.SelectSingleNode("ToastGroup", namespaceManager);
                if (toastGroupNode != null)
                {
                    toastGroup = toastGroupNode.InnerText;
                }
                else
                {
                    Log.Message($"ShowToast_IconTitleContentImageButton_Tmpl: toastGroupNode not found in News file ({filename})\n");
                    toastGroup = toastTag;
                }
                XmlNode audioNode = productNewsNode.SelectSingleNode("Audio", namespaceManager);
                // The Audio element is required; without it no toast is shown at all.
                if (audioNode == null)
                {
                    Log.Message($"ShowToast_IconTitleContentImageButton_Tmpl: AudioNode not found in News file ({filename})\n");
                    return;
                }
                // Only the exact text "Silent" mutes the toast; any other text keeps the default
                // sound.
                string audioString = audioNode.InnerText;

                // Grab all the data
                //
                // Support legacy methods to get icon and title while in the new design everything has became localizable.
                // 
                webIcon = FindCultureDependentFieldValue(productNewsNode, namespaceManager, "WebIcon");
                // Each value is already localized. A field the selected language element lacks
                // comes back as "".
                icon = FindCultureDependentFieldValue(productNewsNode, namespaceManager, "Icon");
                title = FindCultureDependentFieldValue(productNewsNode, namespaceManager, "Title");
                // The buttons are built here and attached only after AddContent, replacing the
                // empty Actions set in the initializer.
                ToastActionsCustom actions = CreateButtons(productNewsNode, namespaceManager, ph, toastTag, toastGroup);

                // WebIcon is used only when no Icon is given. A failed download returns "", which
                // then falls through to the bundled image.
                if (webIcon.Length > 0 && icon.Length == 0)
                {
                    icon = DownloadImageToDisk(webIcon, toastGUID);
                }
                if (icon.Length == 0)
                {
                    // The default icon lives in images\Notifications beside the executable.
                    icon = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"images\Notifications\WhiteOnTransparent.png");
                }

                // Placeholders are filled after localization, so a localized title such as
                // "Battery of {DevName} low" has its key replaced.
                title = ph.Translate(title);
                icon = ph.Translate(icon);

                // Build the toast
                var toastContent = new ToastContent()
                {
                    Visual = new ToastVisual()
                    {
                        BindingGeneric = new ToastBindingGeneric()
                        {
                            AppLogoOverride = new ToastGenericAppLogo()
                            {
                                Source = icon,
                                HintCrop = ToastGenericAppLogoCrop.None
                            },

                            Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = title
                                },
                            }
                        }
                    },
                    Audio = new ToastAudio()
                    {
                        Silent = (audioString == "Silent")
                    },
                    Actions = new ToastActionsCustom()
                };

                // Appends the Content and image items below the title that the initializer added.
                AddContent(productNewsNode, namespaceManager, ph, ref toastContent);

                toastContent.Actions = actions;

                // Any exception from the steps above, including those from AddContent and
                // ShowTheToast, is logged and no toast is shown.
                ShowTheToast(ref toastContent, toastTag, toastGroup);
            }
            catch (Exception e)
            {
                Log.Message($"ShowToast_IconTitleContentImageButton_Tmpl Exception: {e.ToString()}\n");
            }
        }

        /// <summary>
        /// Returns true only when the file exists and holds a matching ProductNews. Exceptions from
        /// Load, or a matched node without a Template child, reach the caller.
        /// </summary>
        public bool OpenNewsFile(string filename, string guid, ref XmlDocument doc, ref XmlNamespaceManager namespaceManager, ref XmlNode productNewsNode, ref string Template)
        {
            if (File.Exists(filename))
            {
                doc = new XmlDocument();
                doc.Load(filename);
                namespaceManager = new XmlNamespaceManager(doc.NameTable);

                // This wild thing is to provide encapsulation through CLASSGUID and still be able to have implementation variations based on XML product tree that is defined in GUIDs, like in XXX device does not do FW upgrade
                productNewsNode = doc.DocumentElement.SelectSingleNode(string.Format("//News/ProductNews[GUID='{0}']", guid), namespaceManager);
                if (productNewsNode != null)
                {
                    XmlNode templateNode = productNewsNode.SelectSingleNode("Template", namespaceManager);
                    // A matched ProductNews without a Template child makes templateNode null and
                    // throws here.
                    Template = templateNode.InnerText;
                    return true;
                }

                Log.Message($"OpenNewsFile: Could not find ProductNews for GUID {guid} in file {filename}\n");
                return false;
            }

            Log.Message($"OpenNewsFile: Can not find file {filename}\n");
            return false;
        }

        public void ShowTheToast(ref ToastContent toastContent, string toastTag, string toastGroup)
        {
            Windows.Data.Xml.Dom.XmlDocument toastXml = new Windows.Data.Xml.Dom.XmlDocument();
            // The toolkit content is turned into an XML string, and the WinRT ToastNotification is
            // built from that string.
            toastXml.LoadXml(toastContent.GetContent());
            Windows.UI.Notifications.ToastNotification toast = new Windows.UI.Notifications.ToastNotification(toastXml);

            // Tag and group must be set before Show so that a later toast with the same pair
            // replaces this one.
            toast.Tag = toastTag;
            toast.Group = toastGroup;

            DesktopNotificationManagerCompat.CreateToastNotifier().Show(toast);
        }


        /// <summary>
        /// Do the product update
        /// </summary>
        private void Perform_DownloadFile(string filename, XmlNode productNewsNode, XmlDocument doc, XmlNamespaceManager namespaceManager)
        {
            // Any element missing from the file leaves its value empty: an empty WebFile skips the
            // download and an empty Exe skips the start.
            string Destination = "";
            string WebFile = "";
            string WorkingDir = "";
            string Exe = "";
            string Args = "";

            // Throws when there is no GUID child; no catch is made here, so the exception reaches
            // the caller.
            string guid = productNewsNode.SelectSingleNode("GUID", namespaceManager).InnerText;
            XmlNode cultureNode;

            cultureNode = productNewsNode.SelectSingleNode(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, namespaceManager);

            if (cultureNode == null)
            {
                cultureNode = productNewsNode.SelectSingleNode("en", namespaceManager);
            }

            // Unlike the other lookups there is no fallback to productNewsNode: without a language
            // or "en" element nothing happens.
            if (cultureNode == null)
            {
                return;
            }

            XmlNode node;
            // All paths are relative to the language element, e.g.
            // <en><Action><DownloadFile><Destination>.
            if ((node = cultureNode.SelectSingleNode("Action/DownloadFile/Destination", namespaceManager)) != null)
            {
                Destination = node.InnerText;
            }
            if ((node = cultureNode.SelectSingleNode("Action/DownloadFile/WebFile", namespaceManager)) != null)
            {
                WebFile = node.InnerText;
            }
            if ((node = cultureNode.SelectSingleNode("Action/Start/WorkingDir", namespaceManager)) != null)
            {
                WorkingDir = node.InnerText;
            }
            if ((node = cultureNode.SelectSingleNode("Action/Start/Exe", namespaceManager)) != null)
            {
                Exe = node.InnerText;
            }
            if ((node = cultureNode.SelectSingleNode("Action/Start/Args", namespaceManager)) != null)
            {
                Args = node.InnerText;
            }

            // A fresh Placeholders is built here, so the caller's values are not used by this
            // template.
            Placeholders ph = new Placeholders();

            // {3DxFlashDir} is derived from {obviRoWinCoreDir}: a translation ending in "Core\"
            // gives "Core\..\..\3DxFlash", two folders up.
            ph.Add("{3DxFlashDir}", ph.Translate("{obviRoWinCoreDir}") + @"..\..\3DxFlash");

            // The first pass fills the default keys in each field.
            Destination = ph.Translate(Destination);
            WebFile = ph.Translate(WebFile);
            WorkingDir = ph.Translate(WorkingDir);
            Exe = ph.Translate(Exe);
            Args = ph.Translate(Args);

            // Each field then becomes a placeholder of its own, so in the second pass one field
            // can use another; an Args of "{Destination} /s" takes the translated destination
            // path.
            ph.Add("{Destination}", Destination);
            ph.Add("{WebFile}", WebFile);
            ph.Add("{WorkingDir}", WorkingDir);
            ph.Add("{Exe}", Exe);
            ph.Add("{Args}", Args);

            Destination = ph.Translate(Destination);
            WebFile = ph.Translate(WebFile);
            WorkingDir = ph.Translate(WorkingDir);
            Exe = ph.Translate(Exe);
            Args = ph.Translate(Args);

            try
            {
                if (WebFile.Length > 0)
                {
                    // An empty result is a failed download: nothing is started then.
                    if (DownloadFileToDisk(WebFile, Destination).Length == 0) return;
                }
                // The program is started even when no download was requested, as long as Exe is
                // set.
                if (Exe.Length > 0)
                {
                    ProcessStartInfo processInfo = new ProcessStartInfo(Exe, Args);
                    processInfo.WorkingDirectory = WorkingDir;
                    Process.Start(processInfo);
                }
            }
            catch (Exception e)
            {
                Log.Message("Perform_DownloadFile Exception: " + e.ToString());
            }
        }

        /// <summary>
        /// Shows each supported toast in turn for a manual check. The culture was already applied
        /// by the MainWindow(string) constructor; here it only appears in the message box, which
        /// blocks until OK is pressed.
        /// </summary>
        public void TestAll(string culture)
        {
            Placeholders ph = new Placeholders();
            MessageBox.Show("A test of each supported toast will be shown for culture: " + culture, "3DxNS_Local Test Mode", MessageBoxButton.OK);
            // Log message:
            ShowToast_ProductNews(LOGMESSAGE_PRODUCTNEWS_GUID, @"C:\Program Files\dravaNo\3DxWare\3DxWinCore64\DefNews.xml", ph);

            // Driver crash:
            ShowToast_ProductNews(DRIVERCRASH_PRODUCTNEWS_GUID, @"C:\Program Files\dravaNo\3DxWare\3DxWinCore64\DefNews.xml", ph);

            // UAC Conflict:
            ph.Add("{ConflictingApp}", "SOLIDWORKS");
            // The same Placeholders object is reused, so keys added for earlier toasts are still
            // present for the later ones.
            ShowToast_ProductNews(UACCONFLICT_PRODUCTNEWS_GUID, @"C:\Program Files\dravaNo\3DxWare\3DxWinCore64\DefNews.xml", ph);

            // Low battery:
            ph.Add("{DevName}", "CMPW");
            ph.Add("{ProductID}", "C651");
            ph.Add("{BatteryLevel}", "5");
            ShowToast_ProductNews(LOWBATTERY_PRODUCTNEWS_GUID, @"C:\Program Files\dravaNo\3DxWare\3DxWinCore64\DefNews.xml", ph);

            // Software Update:
            ph.Add("{InstalledVersion}", "10.5.12");
            ph.Add("{AvailableVersion}", "10.6.123");
            ShowToast_ProductNews(SWUPDATE_PRODUCTNEWS_GUID, @"C:\Program Files\dravaNo\3DxWare\3DxWinCore64\DefNews.xml", ph);

            // New 3D Device found (with no upgrade available):
            ph.Add("{DevName}", "Euclid 5");
            // These ProductNews GUIDs are passed as literals rather than through the constants
            // above.
            ShowToast_ProductNews("9E685C43-F0A1-46D3-8554-B4D6554CBAA3", @"C:\Program Files\dravaNo\3DxWare\3DxWinCore64\DefNews.xml", ph);

            // New 3D Device found that is EOL (without upgrade available):
            // No placeholders to substitute in EOL:
            ShowToast_ProductNews("1836ED3F-BB31-4C69-9BD8-8EFD22AD7002", @"C:\Program Files\dravaNo\3DxWare\3DxWinCore64\DefNews.xml", ph);

            // "No longer recognized" for SpacePilot
            ph.Add("{DevName}", "SpacePilot");
            ShowToast_ProductNews("35C60DDD-9EDC-49D5-A389-628E8217509E", @"C:\Program Files\dravaNo\3DxWare\3DxWinCore64\DefNews.xml", ph);
        }

        /// <summary>
        /// Cache the local image to disk for the toast code to use.
        /// </summary>
        /// <param name="image">The bitmap icon to cache to the disk</param>
        /// <param name="productID">The name of the cached file</param>
        /// <returns>The path to the cached local icon</returns>
        private static string SaveImageToDisk(Bitmap image, string productID)
        {
            // Any failure, including from Save, is swallowed and "" is returned.
            try
            {
                // Check to see if we already have a locally cached copy
                var dirInfo = Directory.CreateDirectory(Path.GetTempPath() + "dravaNo.3DxNS_Local.Images");
                // Cleanup runs once per process. It removes subfolders whose UTC creation date is
                // more than seven days before today: one made 8 days ago is deleted, one made
                // exactly 7 days ago is kept.
                if (!_hasPerformedCleanup)
                {
                    _hasPerformedCleanup = true;

                    // Clean up all devices that are older then 7 day from the directory.
                    foreach (var oldDir in dirInfo.EnumerateDirectories())
                    {
                        if (oldDir.CreationTimeUtc.Date < DateTime.UtcNow.Date.AddDays(-7))
                        {
                            oldDir.Delete(true);
                        }
                    }
                }
                // Save every day into a different subdirectory with the name of the day.
                var devDirInfo = dirInfo.CreateSubdirectory(DateTime.UtcNow.Day.ToString());

                // productID is used as the file name without an extension. A file that already
                // exists is returned without being written again.
                string iconPath = $"{devDirInfo.FullName}\\{productID}";
                if (File.Exists(iconPath))
                    return iconPath;

                image.Save(iconPath);
                return iconPath;
            }
            catch
            {
                // Ignored
            }
            return "";
        }

        // To prevent overloading the hard drive, downloaded images are stored with the news GUID in a sub folder defined by the day.
        private static string DownloadImageToDisk(string httpImage, string subdir)
        {
            try
            {
                // When the platform can load http images itself, the URL is returned as is;
                // nothing is downloaded and no cleanup runs.
                if (DesktopNotificationManagerCompat.CanUseHttpImages)
                {
                    return httpImage;
                }
                else
                {
                    // Each news GUID gets its own folder under the temp path, so cleanup here only
                    // covers this GUID's day folders.
                    var dirInfo = Directory.CreateDirectory(Path.GetTempPath() + @"dravaNo\Notifications\" + subdir + @"\Images\");
                    if (!_hasPerformedCleanup)
                    {
                        _hasPerformedCleanup = true;

                        // Clean up old files.
                        foreach (var oldDir in dirInfo.EnumerateDirectories())
                        {
                            if (oldDir.CreationTimeUtc.Date < DateTime.UtcNow.Date.AddDays(-7))
                            {
                                oldDir.Delete(true);
                            }
                        }
                    }
                    // Save every day into a different subdirectory with the name of the day.
                    var devDirInfo = dirInfo.CreateSubdirectory(DateTime.UtcNow.Day.ToString());
                    // The file name is the URL's string hash cast to unsigned so that it has no
                    // minus sign; a hash of -5 becomes 4294967291.
                    string iconPath = $"{devDirInfo.FullName}\\{((UInt32)httpImage.GetHashCode()).ToString()}";

                    Log.Message($"httpImage is {httpImage}\n");
                    Log.Message($"Target ImagePath is {iconPath}\n");
                    // A file with that name means an earlier download finished, so it is reused.
                    if (File.Exists(iconPath))
                    {
                        Log.Message($"ImagePath {iconPath} already downloaded\n");
                        return iconPath;
                    }

                    try
                    {
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(httpImage));
                        // At most four redirects are followed. MaximumResponseHeadersLength is in
                        // kilobytes, so response headers may total 4 KB.
                        request.MaximumAutomaticRedirections = 4;
                        request.MaximumResponseHeadersLength = 4;
                        // Set credentials to use for this request.
                        request.Credentials = CredentialCache.DefaultCredentials;
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        {
                            Log.Message($"Response.ContentLength={response.ContentLength}, ContentType={response.ContentType}\n");

                            using (var content = response.GetResponseStream())
                            using (var fileStream = File.Create(iconPath + ".part"))
                            {
                                // The data is written to a ".part" file first, so a broken
                                // transfer never leaves a file under the final name.
                                content.CopyTo(fileStream);
                                fileStream.Close();
                                content.Close();
                            }
                            // Only a whole file takes the name that File.Exists above takes as downloaded.
                            File.Move(iconPath + ".part", iconPath);

                            Log.Message($"DownloadImageToDisk: HttpWebResponse.StatusCode for {httpImage}: {response.StatusCode}\n");
                            response.Dispose();
                            response.Close();
                        }
                        // The request is aborted once the response has been read, freeing its
                        // connection.
                        request.Abort();
                    }
                    catch (WebException e)
                    {
                        // An HTTP error status also arrives as a WebException, and the result is
                        // "".
                        Log.Message($"DownloadImageToDisk: WebException getting {httpImage}: {e.ToString()}\n");
                        using (WebResponse response = e.Response)
                        {
                            response.Dispose();
                        }
                        // in any case, return an empty string to continue without a image
                        return "";
                    }
                    Log.Message($"ImagePath {iconPath} successfully downloaded\n");
                    // The local path of the saved image is returned for the toast to use.
                    return iconPath;
                }
            }
            catch (Exception e)
            {
                Log.Message($"DownloadImageToDisk: Error getting {httpImage}: {e.ToString()}\n");
            }

            // We couldn't download the icon so we return empty and let the toast window show the default app icon.
            return "";
        }

        /// <summary>
        /// Returns destination on success and "" on any failure; Perform_DownloadFile uses that to
        /// decide whether to start the program.
        /// </summary>
        private static string DownloadFileToDisk(string httpSrc, string destination)
        {
            try
            {
                // The destination's folder is created first, because File.Create does not create
                // missing folders.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destination));

                Log.Message($"httpSrc is {httpSrc}\n");
                Log.Message($"Target is {destination}\n");
                // An existing destination file is returned as is and never downloaded again, so it
                // is not refreshed.
                if (File.Exists(destination))
                {
                    Log.Message($"{destination} already downloaded\n");
                    return destination;
                }

                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(httpSrc));
                    request.MaximumAutomaticRedirections = 4;
                    request.MaximumResponseHeadersLength = 4;
                    // Set credentials to use for this request.
                    request.Credentials = CredentialCache.DefaultCredentials;
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        Log.Message($"Response.ContentLength={response.ContentLength}, ContentType={response.ContentType}\n");

                        using (var content = response.GetResponseStream())
                        using (var fileStream = File.Create(destination + ".part"))
                        {
                            content.CopyTo(fileStream);
                            fileStream.Close();
                            content.Close();
                        }
                        // Only a whole file takes the name that File.Exists above takes as downloaded.
                        File.Move(destination + ".part", destination);

                        Log.Message($"DownloadFileToDisk: HttpWebResponse.StatusCode for {httpSrc}: {response.StatusCode}\n");
                        response.Dispose();
                        response.Close();
                    }
                    request.Abort();
                }
                catch (WebException e)
                {
                    Log.Message($"DownloadFileToDisk: WebException getting {httpSrc}: {e.ToString()}\n");
                    using (WebResponse response = e.Response)
                    {
                        response.Dispose();
                    }
                    // in any case, return an empty string to continue without the file
                    return "";
                }
                Log.Message($"File {destination} successfully downloaded\n");
                return destination;
            }
            catch (Exception e)
            {
                Log.Message($"DownloadFileToDisk: Error getting {httpSrc}: {e.ToString()}\n");
            }

            return "";
        }

        private void ResetToastFilters_Click(object sender, RoutedEventArgs e)
        {
            // Clearing FilterToasts and saving it makes App show every action it had filtered out
            // before.
            Properties.Settings.Default.FilterToasts.Clear();
            Properties.Settings.Default.Save();
        }


        /// <summary>
        /// Unlike App.ProductIDToDeviceName, this version does no id aliasing or lower-casing and
        /// reads the Home Directory from another registry key; exceptions reach the caller.
        /// </summary>
        public string ProductIDToDeviceName(string productID)
        {
            XmlDocument doc = new XmlDocument();
            // The Home Directory value is used as a plain prefix, so it must end with a backslash.
            doc.Load(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\dravaNo\3DxWare", "Home Directory", "").ToString() + "Cfg"+@"\"+"Base.xml");
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(doc.NameTable);

            XmlNode node = doc.DocumentElement.SelectSingleNode(string.Format("//Devices/Device[ProductID='{0}']/Name", productID), namespaceManager);
            if (node != null)
            {
                Log.Message($"ProductIDToDeviceName({productID})={node.InnerText}");
                return node.InnerText;
            }
            Log.Message($"ProductIDToDeviceName({productID}) found nothing");
            return "";
        }

        // Read Xml file from HD
        public XmlDocument OpenXmlFile(string FileName)
        {
            // Up to four attempts with the same 250 ms retry on IOException as
            // GetUserGlobalCultureFull.
            bool read_with_success = false;
            XmlDocument doc = new XmlDocument();

            for (int tries = 0; tries < 4; tries++)
            {
                try
                {
                    doc.Load(FileName);
                    read_with_success = true;
                }
                // It can fail if we are writing to it at the same time. If we get an error we wait 250 ms (our writes are as short as 10 - 40 ms).
                catch (IOException)
                {
                    System.Threading.Thread.Sleep(250);
                    continue;
                }
                catch (Exception e)
                {
                    Log.Message($"OpenXmlFile: Error opening file ({FileName}) err: {e.ToString()}\n");
                    return null;
                }
                break;
            }

            // Four IOExceptions in a row leave the flag false, and null is returned as for any
            // other failure.
            if (!read_with_success)
            {
                return null;
            }

            return doc;
        }

        /// <summary>
        /// The whole of str is used as a key: "STR_NOTIFICATION_Dismiss" becomes the Value of the
        /// StringEntry whose Key matches, while plain text with no matching key is returned
        /// unchanged.
        /// </summary>
        public string LocalizeString(string str)
        {

            try
            {
                // Retrieve the current language
                if (GLanguageDefCfgDoc == null)
                {
                    // The table file is named by the full culture, e.g. Cfg\de-DE.xml; the
                    // thread's UI culture name is used when Global.xml gives none.
                    string culture = GetUserGlobalCultureFull();
                    if (culture.Length == 0)
                    {
                        culture = Thread.CurrentThread.CurrentUICulture.Name;
                    }
                    string filename;
                    GLanguageDefCfgDoc = OpenXmlFile(filename = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\dravaNo\3DxWare", "Home Directory", "").ToString() + @"Cfg\" +culture+".xml");
                    if (GLanguageDefCfgDoc == null)
                    {
                        Log.Message($"LocalizeString: No language file: " + filename + "\n");
                    }
                }
                if (GLanguageDefCfgDoc != null)
                {
                    XmlNamespaceManager namespaceManager = new XmlNamespaceManager(GLanguageDefCfgDoc.NameTable);
                    // str is put into the XPath as a literal, so text containing a single quote
                    // makes the expression invalid; the exception is logged and str comes back
                    // unchanged.
                    XmlNode node = GLanguageDefCfgDoc.DocumentElement.SelectSingleNode(string.Format("//StringTable/StringEntry[Key='{0}']/Value", str), namespaceManager);
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }

                // The en-US table is loaded only when the user's table is missing or lacks the
                // key.
                if (GEnUSLanguageDefCfgDoc == null)
                {
                    string filename;
                    GEnUSLanguageDefCfgDoc = OpenXmlFile(filename = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\dravaNo\3DxWare", "Home Directory", "").ToString() + @"Cfg\en-US.xml");
                    if (GEnUSLanguageDefCfgDoc == null)
                    {
                        Log.Message($"LocalizeString: Could not open default language file: " + filename);
                    }
                }
                if (GEnUSLanguageDefCfgDoc != null)
                {
                    XmlNamespaceManager namespaceManager = new XmlNamespaceManager(GEnUSLanguageDefCfgDoc.NameTable);
                    XmlNode node = GEnUSLanguageDefCfgDoc.DocumentElement.SelectSingleNode(string.Format("//StringTable/StringEntry[Key='{0}']/Value", str), namespaceManager);
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Message($"LocalizeString: Exception: {e.ToString()}");
            }

            // No localization was found. Return what's passed in.
            return str;
        }

        /// <summary>
        /// Returns the localized text of the field, or "" when it is missing or an exception
        /// occurs.
        /// </summary>
        public string FindCultureDependentFieldValue(XmlNode parentNode, XmlNamespaceManager namespaceManager, string fieldName)
        {
            Log.Message($"FindCultureDependentFieldValue(" + fieldName + ")\n");

            try
            {
                XmlNode cultureNode;
                string retVal;
                XmlNode node;

                cultureNode = parentNode.SelectSingleNode(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, namespaceManager);
                if (cultureNode == null)
                {
                    cultureNode = parentNode.SelectSingleNode("en", namespaceManager);
                }

                if (cultureNode == null)
                {
                    cultureNode = parentNode;
                }

                // There is no per-field fallback: if a <de> element exists but has no Title, the
                // result is "" even when <en><Title> exists.
                if ((node = cultureNode.SelectSingleNode(fieldName, namespaceManager)) != null)
                {
                    retVal = node.InnerText;
                    retVal = LocalizeString(retVal);
                    return retVal;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                Log.Message($"FindCultureDependentFieldValue: Exception: {e.ToString()}\n");
                return "";
            }
        }

        /// <summary>
        /// Unlike FindCultureDependentFieldValue, the fallback is per field: "de/Title", then
        /// "en/Title", then "Title". It returns the raw node without localizing it, or null when
        /// none of the three exists.
        /// </summary>
        public XmlNode FindCultureDependentNode(XmlNode parentNode, XmlNamespaceManager namespaceManager, string fieldName)
        {
            XmlNode node;

            node = parentNode.SelectSingleNode(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName + "/" + fieldName, namespaceManager);
            if (node != null)
            {
                return node;
            }

            node = parentNode.SelectSingleNode("en/" + fieldName, namespaceManager);
            if (node != null)
            {
                return node;
            }

            node = parentNode.SelectSingleNode(fieldName, namespaceManager);
            if (node != null)
            {
                return node;
            }

            return null;
        }
    }
}
