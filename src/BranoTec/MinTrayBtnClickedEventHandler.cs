/*
 * Delegate type for MinTrayBtnClicked handlers, taking a sender and plain EventArgs.
 */
using System;

namespace BranoTec
{
    public delegate void MinTrayBtnClickedEventHandler(Object sender, EventArgs e);
} 
