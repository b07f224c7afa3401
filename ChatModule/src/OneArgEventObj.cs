/*
 * Wraps one object for an event; handlers cast Obj back to the expected type.
 */
using System;

namespace ChatModule
{
    public class OneArgEventObj : EventArgs
    {
        public object Obj { get; private set; }


        public OneArgEventObj( object obj )
        {
            Obj = obj;
        }
    }
}
