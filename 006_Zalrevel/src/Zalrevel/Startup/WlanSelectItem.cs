/*
 * View-model for one row in the wireless network list. Most of its text, its image and its connect
 * and delete actions come from the wrapped network object. Clicking a row runs SelectCommand,
 * which hands the item to the callback supplied by the list owner. The hosted-network subclass is
 * built without a network and overrides the display members with fixed resource text and its own
 * icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Zalrevel.Wlan;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Zalrevel.Startup
{
    /// <summary>
    /// Item in the list showing a wireless network found when scanning
    /// </summary>
    class WlanSelectItem : WifiNetworkSelector.PropertyChangedBase
    {
        private IWlanNetwork network;
        private IWlanNetworkList networkList;
        private Action<WlanSelectItem> select;

        public IWlanNetwork Network {get { return this.network; }}
        public IWlanNetworkList NetworkList { get { return this.networkList; } }

        /// <summary>
        /// The select callback is stored here and is invoked only through SelectCommand.
        /// </summary>
        public WlanSelectItem(IWlanNetworkList networkList, IWlanNetwork network, Action<WlanSelectItem> select)
        {
            this.network = network;
            this.networkList = networkList;
            this.select = select;
        }

        public string DefaultPassword
        {
            get 
            {
                return network.DefaultPassword;
            }
        }

        /// <summary>
        /// A saved profile already holds the credentials, so a secured network with a profile does
        /// not ask for a password.
        /// </summary>
        public bool NeedsPassword
        {
            get
            {
                return network.NeedsPassword && !network.HasProfile;
            }
        }

        public bool HasProfile
        {
            get
            {
                return network.HasProfile;
            }
        }

        public bool BeginConnect(string password)
        {
            return network.BeginConnect(password);
        }

        protected static BitmapImage GetImage(string resource)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(resource, UriKind.Relative);
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Joins status labels with ", ". At present only the connected label can be added, so the
        /// result is either that label or "".
        /// </summary>
        public virtual string SubTitle 
        { 
            get 
            {
                List<string> strings = new List<string>();

                if (network.IsConnected)
                    strings.Add(ElteNo.Startup.Resources.Wlan_Connected);

                return string.Join(", ", strings.ToArray());
            } 
        }

        private bool subTitleIsColored = true;

        public bool SubTitleIsColored
        {
            get { return subTitleIsColored; }
        }

        public virtual string TypeDescription
        {
            get { return Tools.GetDescription(network.NetworkType); }
        }

        /// <summary>
        /// Builds a relative pack path from the lower-cased network type name. For example, a type
        /// named Open gives "Resources\network_open.png".
        /// </summary>
        public virtual BitmapImage ImageSource
        {
            get
            {
                return GetImage(string.Format("Resources\\network_{0}.png", network.NetworkType.ToString().ToLower()));
            }
        }

        public bool CanClick
        {
            get { return true; }
        }

        bool canConnect = true;

        public bool CanConnect
        {
            get { return canConnect; }
        }

        /// <summary>
        /// A blank or whitespace-only network name is shown with the localized no-name text.
        /// </summary>
        public string Name
        {
            get
            {
                if (String.IsNullOrWhiteSpace(network.Name))
                    return ElteNo.Startup.Resources.Wlan_NoName;
                return network.Name;
            }
        }

        public virtual string Title
        {
            get { return Name; }
        }

        /// <summary>
        /// One line for each entry that the network's GetInfo returns, joined with the platform
        /// line break.
        /// </summary>
        public virtual string Tip
        {
            get { return string.Join(Environment.NewLine, network.GetInfo()); }
        }

        private void Select()
        {
            select(this);
        }

        /// <summary>
        /// Returns a new RelayCommand on each read. Each one calls the select callback with this
        /// item.
        /// </summary>
        public System.Windows.Input.ICommand SelectCommand
        {
            get
            {
                return new RelayCommand(o => Select());
            }
        }

        /// <summary>
        /// Logs the exception and returns false if the profile cannot be deleted; returns true
        /// otherwise.
        /// </summary>
        public bool DeleteProfile()
        {
            try
            {
                network.DeleteProfile();
                return true;
            } catch (Exception ex)
            {
                Log.Info(ex, "Unable to delete wireless profile");
            }
            return false;
        }
    }

    /// <summary>
    /// List row for a hosted network rather than a scanned one. Its title is the name given to the
    /// constructor, and its subtitle, tip, type text and icon come from fixed resources.
    /// </summary>
    class WlanHostedNetworkSelectItem : WlanSelectItem
    {
        string _name;

        /// <summary>
        /// Passes null for both the network list and the network. Only the click action and the
        /// name given here are kept.
        /// </summary>
        public WlanHostedNetworkSelectItem(string aName, Action<WlanSelectItem> clickAction)
            : base(null, null, clickAction)
        {
            _name = aName;
        }

        public override string Title
        {
            get { return _name; }
        }

        public override string SubTitle
        {
            get { return WifiNetworkSelector.Properties.Resources.HostedNetworkListItemSubTitle; }
        }

        public override string Tip
        {
            get { return WifiNetworkSelector.Properties.Resources.HostedNetworkListItemTip; }
        }

        public override string TypeDescription
        {
            get { return WifiNetworkSelector.Properties.Resources.HostedNetworkListItemTypeDescription; }
        }

        public override BitmapImage ImageSource
        {
            get
            {
                return GetImage(string.Format("Resources\\network_{0}.png", "hostednetwork"));
            }
        }
    }
}
