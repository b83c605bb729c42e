/*
 * Context menu item attribute that uses one name as both label and function.
 */
using System;
using UnityEngine;

namespace PRIBEVAN
{
    public class MenuMethodAttribute : ContextMenuItemAttribute
    {
        public MenuMethodAttribute(String name) : base(name, name)
        {
        }
    }
}
