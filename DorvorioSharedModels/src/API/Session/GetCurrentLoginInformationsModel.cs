/*
 * Models the current-session reply as a tree of settable classes. An envelope with success and
 * error flags wraps a result, and that result holds the signed-in user, the tenant with its
 * edition and feature values, the application settings and the theme's layout settings. Property
 * names mirror the reply's camelCase keys. Members typed object hold values whose shape is not
 * modelled, so callers must inspect them at run time.
 */
using System;

namespace Dorvorio.Shared.Models.API.Session;

public class GetCurrentLoginInformationsModel
{
    public Result result { get; set; }
    public object targetUrl { get; set; }
    public bool success { get; set; }
    public object error { get; set; }
    public bool unAuthorizedRequest { get; set; }
    public bool __abp { get; set; }
}

public class Result
{
    public User user { get; set; }
    /// <summary>
    /// The impersonator user and impersonator tenant are typed object, so any impersonation details
    /// come through untyped.
    /// </summary>
    public object impersonatorUser { get; set; }
    public Tenant tenant { get; set; }
    public object impersonatorTenant { get; set; }
    public Application application { get; set; }
    public Theme theme { get; set; }
}

public class User
{
    public string name { get; set; }
    public string surname { get; set; }
    public string userName { get; set; }
    public string emailAddress { get; set; }
    public string profilePictureId { get; set; }
    public int id { get; set; }
}

public class Tenant
{
    public string tenancyName { get; set; }
    public string name { get; set; }
    /// <summary>
    /// Logo ids come in dark and light pairs, and each id has a matching file type string.
    /// </summary>
    public string darkLogoId { get; set; }
    public string darkLogoFileType { get; set; }
    public string lightLogoId { get; set; }
    public string lightLogoFileType { get; set; }
    public object customCssId { get; set; }
    /// <summary>
    /// Typed object, so this value is not read as a date here, unlike creationTime.
    /// </summary>
    public object subscriptionEndDateUtc { get; set; }
    public bool isInTrialPeriod { get; set; }
    public int subscriptionPaymentType { get; set; }
    public Edition edition { get; set; }
    /// <summary>
    /// Each entry pairs a feature name with its value as a string, whatever type the feature uses.
    /// </summary>
    public Featurevalue[] featureValues { get; set; }
    public DateTime creationTime { get; set; }
    public int paymentPeriodType { get; set; }
    public string subscriptionDateString { get; set; }
    public string creationTimeString { get; set; }
    public int id { get; set; }
}

public class Edition
{
    public string displayName { get; set; }
    /// <summary>
    /// Trial length and prices are typed object, so numbers arrive as they were deserialized and
    /// are not converted to a numeric type.
    /// </summary>
    public object trialDayCount { get; set; }
    public object monthlyPrice { get; set; }
    public object annualPrice { get; set; }
    public bool isHighestEdition { get; set; }
    public bool isFree { get; set; }
    public int id { get; set; }
}

public class Featurevalue
{
    public string name { get; set; }
    public string value { get; set; }
}

public class Application
{
    public string version { get; set; }
    public DateTime releaseDate { get; set; }
    public string currency { get; set; }
    public string currencySign { get; set; }
    public bool allowTenantsToChangeEmailSettings { get; set; }
    public bool userDelegationIsEnabled { get; set; }
    public int twoFactorCodeExpireSeconds { get; set; }
    public Features features { get; set; }
}

/// <summary>
/// Has no members, so nothing inside the reply's features object is kept.
/// </summary>
public class Features
{
}

public class Theme
{
    /// <summary>
    /// Groups the layout, header, subheader, menu and footer settings defined below; the flags that
    /// follow are menu options kept at theme level.
    /// </summary>
    public Basesettings baseSettings { get; set; }
    public bool isLeftMenuUsed { get; set; }
    public bool isTopMenuUsed { get; set; }
    public bool isTabMenuUsed { get; set; }
    public bool allowMenuScroll { get; set; }
}

public class Basesettings
{
    public string theme { get; set; }
    public Layout layout { get; set; }
    public Header header { get; set; }
    public Subheader subHeader { get; set; }
    public Menu menu { get; set; }
    public Footer footer { get; set; }
}

public class Layout
{
    public string layoutType { get; set; }
    public bool darkMode { get; set; }
}

public class Header
{
    public bool desktopFixedHeader { get; set; }
    public bool mobileFixedHeader { get; set; }
    /// <summary>
    /// Typed object like the other unmodelled values, so its form is left to the caller.
    /// </summary>
    public object minimizeDesktopHeaderType { get; set; }
}

public class Subheader
{
    public bool fixedSubHeader { get; set; }
    public string subheaderStyle { get; set; }
    public int subheaderSize { get; set; }
    public string titleStyle { get; set; }
    public string containerStyle { get; set; }
    public object subContainerStyle { get; set; }
}

public class Menu
{
    public string position { get; set; }
    public string asideSkin { get; set; }
    public bool fixedAside { get; set; }
    public bool allowAsideMinimizing { get; set; }
    public bool defaultMinimizedAside { get; set; }
    public string submenuToggle { get; set; }
    public bool searchActive { get; set; }
    public bool enableSecondary { get; set; }
    public bool hoverableAside { get; set; }
}

public class Footer
{
    public bool fixedFooter { get; set; }
}
