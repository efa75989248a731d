namespace SeltaTro
{
    /// <summary>
    /// Who may see an admin page. The values match the AdminItems Mode column (0 User,
    /// 1 Technician, 2 Both).
    /// </summary>
    public enum AdminGroup
    {
        User = 0,
        Technician = 1,
        Both = 2,
        Secret = 3
    }
}
