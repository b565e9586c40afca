/*
 * Event data that carries a single Hall to event handlers.
 */
using System;

using MIBENIX.Data_Structures;

namespace MIBENIX.Data_Structures 
{
    public class HallEventArgs : EventArgs
    {
        public Hall Hall { get; set; }
    }
}
