using System;

namespace POSInventoryPOROModule
{
    // The page declares and creates these and calls nothing on them.
    public class POSInventoryPOROModule
    {
    }

    /// <summary>
    /// Has no members, and nothing shown here sets or reads one.
    /// </summary>
    public class Document_Data
    {
    }
}
