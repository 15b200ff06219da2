/*
 * Contract for items that raise select requests with a modifier, perform and context-menu
 * requests, and that expose a settable selection state.
 */
using Altatia.GUI;
using System;

namespace Altatia.Frontend.Selection
{
    internal interface ISelectable
    {
        event Action<Modifier> Select;
        event Action Perform;
        event Action ShowContextMenu;

        bool IsSelected { get; set; }
    }
}
