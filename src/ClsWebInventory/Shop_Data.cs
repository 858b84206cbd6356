/*
 * Plain holders for an inventory's ID and name, and for a drop-down option's text and value.
 */
using System;

namespace ClsWebInventory
{
    public class Shop_Data
    {
        public Int32 ProductLevelID;
        public String ProductLevelName;
    }

    public class DropDownListDate_Data
    {
        public String Text;
        public Int32 Value;
    }
}
