/*
 * Turns MikroTik API reply words into typed property values, one class per kind of reply. Each
 * constructor walks the words from startIndex up to, but not including, stopIndex. It splits each
 * word into key and value and switches on the key to fill a property, and it skips the reply start
 * and done markers defined in ResponseFieldsType. In most classes, keys it does not know go to the
 * inherited ParseResponse. Each word that is handled is appended to the inherited
 * MikroTikResponseMessage, and IsValidResponse is set only when the class's key field is read.
 */
namespace RouterLibrary.Protocol.MikroTik
{
    using System.Collections.Generic;
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// Holds one address entry from an IP address getall reply; IsValidResponse becomes true only
    /// once the address word yields both an IP and a prefix length.
    /// </summary>
    internal class IpAddressGetallFieldsType : ResponseFieldsType
    {
        /// <summary>
        /// Returned by ClassName and also put in front of every trace message written by the
        /// constructor.
        /// </summary>
        const string className = "IpAddressGetallFieldsType";

        /// <summary>
        /// The key constants are compared exactly, case included, with the middle part of each
        /// split word, so a key spelled any other way falls through to the default case.
        /// </summary>
        const string IPADDRESS_FIELD   = "address";
        const string NETWORK_FIELD     = "network";
        const string BROADCAST_FIELD   = "broadcast";
        const string INTERFACE_FIELD   = "interface";
        const string ACTUALINTERFACE_FIELD = "actual-interface";
        const string INVALID_FIELD     = "invalid";
        const string DYNAMIC_FIELD     = "dynamic";
        const string DISABLED_FIELD    = "disabled";

        /// <summary>
        /// Lets the base class name the concrete reply type without reflection; each subclass
        /// returns its own className constant.
        /// </summary>
        protected override string ClassName
        {
            get
            {
                return className;
            }
        }

        /// <summary>
        /// IpAddress and SubnetMask are both derived from the single address word, so they are set
        /// together or, if the prefix cannot be read, IpAddress alone.
        /// </summary>
        public string IpAddress { get; private set; }
        public string SubnetMask { get; private set; }
        public string Network { get; private set; }
        public string Broadcast { get; private set; }
        public string Interface { get; private set; }
        public string ActualInterface { get; private set; }
        /// <summary>
        /// The three flags stay false unless their word is present, so a missing word reads the
        /// same as an explicit false.
        /// </summary>
        public bool Invalid { get; private set; }
        public bool Dynamic { get; private set; }
        public bool Disabled { get; private set; }

        /// <summary>
        /// startIndex is inclusive and stopIndex exclusive, and both must lie inside the list or
        /// the List indexer throws; if a key repeats in the range, the later word overwrites the
        /// earlier value.
        /// </summary>
        public IpAddressGetallFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            const string METHOD = "::IpAddressGetallFieldsType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+METHOD);

            // The loop reads the caller's list but never changes it, so the same list can be
            // parsed again by another fields type over a different range.
            for (int index = startIndex; index < stopIndex; index++)
            {
                string[] attributeParts = mikroTikResponseMessage[index].Split(new char[] { '=' }, 3);

                // A value that itself contains '=' stays whole in the third part, so it is treated
                // as a key with a longer value, not as an invalid split.
                if (attributeParts.Length != 3)
                {
                    // A word with no '=' splits into a single part, and if that part is the start
                    // or done marker it is skipped without being appended to
                    // MikroTikResponseMessage.
                    if (attributeParts.Length >= 1 && (attributeParts[0] == RESPONSE_START || attributeParts[0] == RESPONSE_DONE))
                    {
                        continue;
                    }

                    // Any other malformed word ends the constructor at once: properties filled
                    // from earlier words stay set, and later words in the range are neither parsed
                    // nor appended.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className+METHOD+": invalid split");
                    return;
                }

                // Cases are checked against the key part only; the value in attributeParts[2] may
                // be empty, since "=interface=" still yields three parts.
                switch (attributeParts[1])
                {
                    case IPADDRESS_FIELD :
                        {
                            try
                            {
                                string[] ipAndSubMaskNumber =
                                    attributeParts[2].Split('/');

                                IpAddress = ipAndSubMaskNumber[0];

                                // A value without '/' makes index 1 throw
                                // IndexOutOfRangeException, and a non-numeric prefix makes ToInt32
                                // throw FormatException; both are caught below and leave
                                // SubnetMask and IsValidResponse unchanged.
                                int subMaskNumber =
                                    System.Convert.ToInt32(ipAndSubMaskNumber[1]);

                                // The prefix length, for example 24, is handed to CommonUtilities
                                // to be turned into the dotted mask string stored in SubnetMask.
                                SubnetMask = CommonUtilities.GetSubMaskFromMaskNumber(subMaskNumber);

                                // Reached only after IP, prefix and mask have all been obtained,
                                // so a reply whose address word fails here is not marked valid.
                                IsValidResponse = true;
                            }
                            catch (System.Exception exc)
                            {
                                // The exception is only traced; parsing continues with the next
                                // word, so the other fields are still filled.
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className+METHOD+": "+exc.Message);
                            }
                            break;
                        }

                    case NETWORK_FIELD :
                        {
                            Network = attributeParts[2];
                            break;
                        }

                    case BROADCAST_FIELD :
                        {
                            Broadcast = attributeParts[2];
                            break;
                        }

                    case INTERFACE_FIELD :
                        {
                            Interface = attributeParts[2];
                            break;
                        }

                    case ACTUALINTERFACE_FIELD :
                        {
                            ActualInterface = attributeParts[2];
                            break;
                        }

                    case INVALID_FIELD :
                        {
                            // Boolean.Parse accepts "true" or "false" in any letter case, with
                            // surrounding spaces allowed; any other text throws, and no handler in
                            // this constructor catches it.
                            Invalid = System.Boolean.Parse(attributeParts[2]);
                            break;
                        }

                    case DYNAMIC_FIELD :
                        {
                            Dynamic = System.Boolean.Parse(attributeParts[2]);
                            break;
                        }

                    case DISABLED_FIELD :
                        {
                            Disabled = System.Boolean.Parse(attributeParts[2]);
                            break;
                        }

                    default :
                        {
                            // Unlisted keys are not dropped but passed with their value to the
                            // base class's ParseResponse.
                            ParseResponse(attributeParts[1], attributeParts[2]);
                            break;
                        }
                } // switch

                // Process should not modify mikroTikResponseMessage- it can be reused for other things
                MikroTikResponseMessage += mikroTikResponseMessage[index];
            }
        }
    }

    /// <summary>
    /// Holds one package entry from a system package getall reply; the name word alone marks the
    /// reply valid.
    /// </summary>
    internal class SystemPackageGetallFieldsType : ResponseFieldsType
    {
        /// <summary>
        /// Used as the ClassName result and as the prefix of this constructor's trace messages.
        /// </summary>
        const string className = "SystemPackageGetallFieldsType";

        const string NAME_FIELD      = "name";
        const string VERSION_FIELD   = "version";
        const string BUILDTIME_FIELD = "build-time";
        const string SCHEDULED_FIELD = "scheduled";
        const string DISABLED_FIELD  = "disabled";

        protected override string ClassName
        {
            get
            {
                return className;
            }
        }

        public string Name { get; private set; }
        public string Version { get; private set; }
        public string BuildTime { get; private set; }
        public string Scheduled { get; private set; }
        public bool Disabled { get; private set; }

        public SystemPackageGetallFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            const string METHOD = "::SystemPackageGetallFieldsType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+METHOD);

            for (int index = startIndex; index < stopIndex; index++)
            {
                // Unlike the other classes this split has no part limit, so "=version=6.48" gives
                // exactly the three parts "", "version" and "6.48".
                string[] attributeParts = mikroTikResponseMessage[index].Split('=');

                if (attributeParts.Length != 3)
                {
                    // Start and done marker words are skipped here in the same way as in the other
                    // reply types.
                    if (attributeParts.Length >= 1 && (attributeParts[0] == RESPONSE_START || attributeParts[0] == RESPONSE_DONE))
                    {
                        continue;
                    }

                    // Stops parsing the range and keeps whatever properties were set from earlier
                    // words.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className+METHOD+": invalid split");
                    return;
                }
                
                switch (attributeParts[1])
                {
                    case NAME_FIELD :
                        {
                            Name = attributeParts[2];
                            // Validity depends only on Name, so an entry with a name but no
                            // version is still treated as valid.
                            IsValidResponse = true;
                            break;
                        }

                    case VERSION_FIELD :
                        {
                            Version = attributeParts[2];
                            break;
                        }

                    case BUILDTIME_FIELD :
                        {
                            // BuildTime and Scheduled are stored as the raw text the router sent,
                            // without any date or time parsing.
                            BuildTime = attributeParts[2];
                            break;
                        }

                    case SCHEDULED_FIELD :
                        {
                            Scheduled = attributeParts[2];
                            break;
                        }

                    case DISABLED_FIELD :
                        {
                            // Throws, without being caught here, if the value is not a form of
                            // "true" or "false".
                            Disabled = System.Boolean.Parse(attributeParts[2]);
                            break;
                        }

                    default :
                        {
                            // Keys other than the five listed are passed on to the base class's
                            // ParseResponse.
                            ParseResponse(attributeParts[1], attributeParts[2]);
                            break;
                        }
                } // switch

                // Process should not modify mikroTikResponseMessage- it can be reused for other things
                MikroTikResponseMessage += mikroTikResponseMessage[index];
            }
        }
    }

    /// <summary>
    /// Holds one entry with user, name and value words plus the inherited id and comment; the id
    /// word marks the reply valid.
    /// </summary>
    internal class PowerFieldsType : ResponseFieldsType
    {
        /// <summary>
        /// Used as the ClassName result and as the prefix of this constructor's trace messages.
        /// </summary>
        const string className = "PowerFieldsType";

        const string USER_FIELD  = "user";
        const string NAME_FIELD  = "name";
        const string VALUE_FIELD = "value";

        protected override string ClassName
        {
            get
            {
                return className;
            }
        }

        public string User { get; private set; }
        public string Name { get; private set; }
        public string Value { get; private set; }

        public PowerFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            const string METHOD = "::PowerFieldsType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+METHOD);

            for (int index = startIndex; index < stopIndex; index++)
            {
                // The limit of three keeps any '=' inside a value, for example "=value=a=b" gives
                // the value "a=b".
                string[] attributeParts = mikroTikResponseMessage[index].Split(new char[] { '=' }, 3);

                if (attributeParts.Length != 3)
                {
                    // Marker words are skipped before the key switch, as in the other types.
                    if (attributeParts.Length >= 1 && (attributeParts[0] == RESPONSE_START || attributeParts[0] == RESPONSE_DONE))
                    {
                        continue;
                    }

                    // Ends the constructor at once, leaving later words in the range neither
                    // parsed nor appended.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className+METHOD+": invalid split");
                    return;
                }
                
                // This switch has no default case, so a key other than the five listed changes no
                // property but the word is still appended to MikroTikResponseMessage.
                switch (attributeParts[1])
                {
                    case USER_FIELD :
                        {
                            User = attributeParts[2];
                            break;
                        }

                    case NAME_FIELD :
                        {
                            Name = attributeParts[2];
                            break;
                        }

                    case VALUE_FIELD :
                        {
                            Value = attributeParts[2];
                            break;
                        }

                    // ID_FIELD, COMMENT_FIELD, Id and Comment come from ResponseFieldsType;
                    // receiving the id is what makes IsValidResponse true, whether or not user,
                    // name or value arrived.
                    case ID_FIELD :
                        {
                            Id = attributeParts[2];
                            IsValidResponse = true;
                            break;
                        }

                    case COMMENT_FIELD :
                        {
                            // Comment is the inherited property, set here directly instead of
                            // through ParseResponse.
                            Comment = attributeParts[2];
                            break;
                        }
                } // switch

                // Process should not modify mikroTikResponseMessage- it can be reused for other things
                MikroTikResponseMessage += mikroTikResponseMessage[index];
            }
        }
    }

    /// <summary>
    /// Holds the single name value of a system identity print reply and is valid once that name is
    /// read.
    /// </summary>
    internal class SystemIdentityPrintFieldsType : ResponseFieldsType
    {
        /// <summary>
        /// Used as the ClassName result and as the prefix of this constructor's trace messages.
        /// </summary>
        const string className = "SystemIdentityPrintFieldsType";

        const string NAME_FIELD = "name";

        protected override string ClassName
        {
            get
            {
                return className;
            }
        }

        public string Name { get; private set; }

        public SystemIdentityPrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            const string METHOD = "::SystemIdentityPrintFieldsType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+METHOD);

            for (int index = startIndex; index < stopIndex; index++)
            {
                // A name containing '=' stays whole because the split stops at three parts.
                string[] attributeParts = mikroTikResponseMessage[index].Split(new char[] { '=' }, 3);

                if (attributeParts.Length != 3)
                {
                    // Marker words are skipped, as in the other reply types.
                    if (attributeParts.Length >= 1 && (attributeParts[0] == RESPONSE_START || attributeParts[0] == RESPONSE_DONE))
                    {
                        continue;
                    }

                    // Stops parsing; a Name set from an earlier word is kept.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className+METHOD+": invalid split");
                    return;
                }
                
                switch (attributeParts[1])
                {
                    case NAME_FIELD :
                        {
                            Name = attributeParts[2];
                            // An empty name ("=name=") still sets IsValidResponse, since only the
                            // key is checked.
                            IsValidResponse = true;
                            break;
                        }

                    default :
                        {
                            // Every word other than the name is passed to the base class's
                            // ParseResponse.
                            ParseResponse(attributeParts[1], attributeParts[2]);
                            break;
                        }
                } // switch

                // Process should not modify mikroTikResponseMessage- it can be reused for other things
                MikroTikResponseMessage += mikroTikResponseMessage[index];
            }
        }
    }

    /// <summary>
    /// Holds one address entry from an IP address print reply, which carries the same address words
    /// as the getall type plus DHCP client words such as gateway, DNS servers and expiry.
    /// </summary>
    internal class IpAddressPrintFieldsType : ResponseFieldsType
    {
        /// <summary>
        /// Used as the ClassName result and as the prefix of this constructor's trace messages.
        /// </summary>
        const string className = "IpAddressPrintFieldsType";

        const string ADDRESS_FIELD   = "address";
        const string NETWORK_FIELD     = "network";
        const string BROADCAST_FIELD   = "broadcast";
        const string INTERFACE_FIELD   = "interface";
        const string ACTUALINTERFACE_FIELD = "actual-interface";
        const string INVALID_FIELD     = "invalid";
        const string DYNAMIC_FIELD     = "dynamic";
        const string DISABLED_FIELD    = "disabled";
        /// <summary>
        /// The keys from here on are the additions to the getall set; each has its own case below.
        /// </summary>
        const string ADDDEFAULTROUTE_FIELD = "add-default-route";
        const string USEPEERDNS_FIELD = "use-peer-dns";
        const string USEPEERNTP_FIELD = "use-peer-ntp";
        const string DHCPOPTIONS_FIELD = "dhcp-options";
        const string STATUS_FIELD   = "status";
        const string GATEWAY_FIELD       = "gateway";
        const string DHCPSERVER_FIELD       = "dhcp-server";
        const string PRIMARYDNS_FIELD    = "primary-dns";
        const string SECONDARYDNS_FIELD       = "secondary-dns";
        const string EXPIRESAFTER_FIELD    = "expires-after";
        const string NAME_FIELD    = "name";

        protected override string ClassName
        {
            get
            {
                return className;
            }
        }

        /// <summary>
        /// As in the getall type, IpAddress and SubnetMask are both derived from the one address
        /// word.
        /// </summary>
        public string IpAddress { get; private set; }
        public string SubnetMask { get; private set; }
        public string Network { get; private set; }
        public string Broadcast { get; private set; }
        public string Interface { get; private set; }
        public string ActualInterface { get; private set; }
        public bool Invalid { get; private set; }
        public bool Dynamic { get; private set; }
        public bool Disabled { get; private set; }
        /// <summary>
        /// AddDefaultRoute is kept as raw text, while the two use-peer flags are parsed to bool and
        /// throw on any text other than "true" or "false".
        /// </summary>
        public string AddDefaultRoute { get; private set; }
        public bool UsePeerDns { get; private set; }
        public bool UsePeerNtp { get; private set; }
        public string DhcpOptions { get; private set; }
        public string Status { get; private set; }
        public string Gateway { get; private set; }
        public string DhcpServer { get; private set; }
        public string PrimaryDns { get; private set; }
        public string SecondaryDns { get; private set; }
        public string ExpiresAfter { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Same range rules as the other constructors: startIndex inclusive, stopIndex exclusive,
        /// and a later duplicate key overwrites an earlier one.
        /// </summary>
        public IpAddressPrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            const string METHOD = "::IpAddressPrintFieldsType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+METHOD);

            for (int index = startIndex; index < stopIndex; index++)
            {
                // The limit of three keeps values such as DHCP option lists whole even if they
                // contain '='.
                string[] attributeParts = mikroTikResponseMessage[index].Split(new char[] { '=' }, 3);

                if (attributeParts.Length != 3)
                {
                    // Start and done markers are skipped and not appended.
                    if (attributeParts.Length >= 1 && (attributeParts[0] == RESPONSE_START || attributeParts[0] == RESPONSE_DONE))
                    {
                        continue;
                    }

                    // Ends parsing for the whole range; fields already read are kept.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className+METHOD+": invalid split");
                    return;
                }
                
                switch (attributeParts[1])
                {
                    case ADDRESS_FIELD :
                        {
                            try
                            {
                                string[] ipAndSubMaskNumber =
                                    attributeParts[2].Split('/');

                                IpAddress = ipAndSubMaskNumber[0];

                                // A missing '/' or a non-numeric prefix throws here, and the catch
                                // below keeps IpAddress but leaves SubnetMask unset.
                                int subMaskNumber =
                                    System.Convert.ToInt32(ipAndSubMaskNumber[1]);

                                SubnetMask = CommonUtilities.GetSubMaskFromMaskNumber(subMaskNumber);

                                // Reached only when the mask has been derived, so an address
                                // without a prefix does not make the reply valid.
                                IsValidResponse = true;
                            }
                            catch (System.Exception exc)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className+METHOD+": "+exc.Message);
                            }
                            break;
                        }

                    case NETWORK_FIELD :
                        {
                            Network = attributeParts[2];
                            break;
                        }

                    case BROADCAST_FIELD :
                        {
                            Broadcast = attributeParts[2];
                            break;
                        }

                    case INTERFACE_FIELD :
                        {
                            Interface = attributeParts[2];
                            break;
                        }

                    case ACTUALINTERFACE_FIELD :
                        {
                            ActualInterface = attributeParts[2];
                            break;
                        }

                    case INVALID_FIELD :
                        {
                            // Each Boolean.Parse below throws, without being caught in this
                            // constructor, on text other than "true" or "false".
                            Invalid = System.Boolean.Parse(attributeParts[2]);
                            break;
                        }

                    case DYNAMIC_FIELD :
                        {
                            Dynamic = System.Boolean.Parse(attributeParts[2]);
                            break;
                        }

                    case DISABLED_FIELD :
                        {
                            Disabled = System.Boolean.Parse(attributeParts[2]);
                            break;
                        }

                    case ADDDEFAULTROUTE_FIELD :
                        {
                            AddDefaultRoute = attributeParts[2];
                            break;
                        }

                    case USEPEERDNS_FIELD :
                        {
                            UsePeerDns = System.Boolean.Parse(attributeParts[2]);
                            break;
                        }

                    case USEPEERNTP_FIELD :
                        {
                            UsePeerNtp = System.Boolean.Parse(attributeParts[2]);
                            break;
                        }

                    case DHCPOPTIONS_FIELD :
                        {
                            DhcpOptions = attributeParts[2];
                            break;
                        }

                    case STATUS_FIELD :
                        {
                            // Status, Gateway, DhcpServer, the DNS entries and ExpiresAfter are
                            // all stored as the raw text received, with no parsing or checking.
                            Status = attributeParts[2];
                            break;
                        }

                    case GATEWAY_FIELD :
                        {
                            Gateway = attributeParts[2];
                            break;
                        }

                    case DHCPSERVER_FIELD :
                        {
                            DhcpServer = attributeParts[2];
                            break;
                        }

                    case PRIMARYDNS_FIELD :
                        {
                            PrimaryDns = attributeParts[2];
                            break;
                        }

                    case SECONDARYDNS_FIELD :
                        {
                            SecondaryDns = attributeParts[2];
                            break;
                        }

                    case EXPIRESAFTER_FIELD :
                        {
                            ExpiresAfter = attributeParts[2];
                            break;
                        }

                    // Unlike the identity and package types, Name here does not affect
                    // IsValidResponse.
                    case NAME_FIELD :
                        {
                            Name = attributeParts[2];
                            break;
                        }

                    default :
                        {
                            // Any key outside the nineteen handled here is passed to the base
                            // class's ParseResponse.
                            ParseResponse(attributeParts[1], attributeParts[2]);
                            break;
                        }
                } // switch

                // Process should not modify mikroTikResponseMessage- it can be reused for other things
                MikroTikResponseMessage += mikroTikResponseMessage[index];
            }
        }
    }
}
