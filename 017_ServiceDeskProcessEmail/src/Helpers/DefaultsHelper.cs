namespace ServiceDesk.ProcessEmail.Helpers
{
    /// <summary>
    /// The partition the mail jobs fall back on: partition 1, where the shared defaults (JALDETRO.defaults)
    /// live and which a request without a partition is run for.
    /// </summary>
    public static class DefaultsHelper
    {
        public static decimal GetDefaultPartition()
        {
            return 1;
        }
    }
}
