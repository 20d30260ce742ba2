namespace TWS_Constants
{
    /// <summary>
    /// The kind of PBX an installation talks to. NeoTwsTelephony is the plain CTI PBX.
    /// </summary>
    public enum EPbxType
    {
        NeoTwsTelephony,
        NeoTwsTelephonySelfContained,
        SkypeForBusiness,
    }

    /// <summary>
    /// The variant of the server an installation runs; stored as the install parameter "TwsVariant".
    /// </summary>
    public enum ETwsVariant
    {
        NeoTwsTelephony,
        NeoTwsTelephonySelfContained,
    }

    public enum EProtocol
    {
        CTI,
        CSTA,
        SIP,
    }

    public enum EDirectoryServerType
    {
        AdLdap,
        PbxLdap,
        DbLdap,
        NeoTwsUser,
        NeoTws,
        XDds,
        Ldap,
    }

    public enum EDirectoryType
    {
        PBX,
        DB,
        INTERDOMAIN,
    }

    public enum EContactType
    {
        USER,
    }

    public enum EDeviceType
    {
        Phone,
        SimpleSoftPhone,
    }

    public enum EMediaProtocol
    {
        RTP,
    }

    public enum EMediaTransport
    {
        RTP,
        SRTP,
    }

    public enum ESipTransport
    {
        UDP,
        TLS,
    }

    public enum EVideoCodec
    {
        MP4V_ES,
    }

    public enum ECodec
    {
        PCMU,
        PCMA,
        G729,
    }

    public enum EContactInfoType
    {
        TEL,
    }

    /// <summary>
    /// The kind of object a guid stands for, in authorizations and bound groups.
    /// </summary>
    public enum EGuidType
    {
        APPLICATION,
        USER,
        DB,
        IntercomGroup,
    }

    /// <summary>
    /// What changed, as signalled through CContext.Controllers.Update.
    /// </summary>
    public enum EUpdateWhat
    {
        IntercomGroup,
        IntercomGroupDeleted,
        TWS_DialingPlan_Save,
        TWS_DialingPlan_Remove,
    }

    public enum EDialingPlanRuleType
    {
        ANSBillingReplace,
    }

    public enum EDialingPlanRuleDirection
    {
        In,
        Out,
    }

    /// <summary>
    /// Names that a number may hold in place of digits, resolved by the dialing plan controller.
    /// </summary>
    public enum ETWSGlobalName
    {
        Vm,
        OutCallerId,
        DeviceDefCallerId,
    }

    public static class CTwsApplicationsGuids
    {
        /// <summary>
        /// The call log application.
        /// </summary>
        public const string CAL = "5b0e7c4e-2f6a-4d0c-9b6e-8e1f3a7d2c91";
    }
}
