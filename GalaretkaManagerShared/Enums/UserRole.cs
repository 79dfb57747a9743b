namespace GalaretkaManagerShared.Enums
{
    /// <summary>
    /// Ranks from lowest to highest; Normal is the default, so a new user is Normal unless told
    /// otherwise.
    /// </summary>
    public enum UserRole
    {
        Normal,
        Privilaged,
        Admin,
        Root
    }
}
