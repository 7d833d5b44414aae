/*
 * Event argument type that carries no data; raising the event is itself the signal.
 */
using System;

namespace LorviNix.Models
{
    public class CallRedrawFinishedEventArgs : EventArgs 
    {

    }
}
