/*
 * Keeps named values in a Hashtable. It can be filled from an AttributeCollection or through Add.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace MIBENIX.Data_Structures
{
    public class Tuple
    {
        public Hashtable Fields = new System.Collections.Hashtable();

        public Tuple( )
        {
            
        }
        public Tuple(AttributeCollection fields)
        {
            if ( fields.Count( ) > 0 )
            {
                for ( int i = 0; i < fields.Count( ); i++ )
                {
                    // A dictionary's Keys and Values enumerate in matching order, so the same
                    // position pairs each key with its value. The source cannot hold duplicate
                    // keys.
                    this.Fields.Add( fields.Keys.ElementAt( i ), fields.Values.ElementAt( i ) );
                }
            }
        }
        public object this[int index]
        {
            get
            {
                // The int is used as a Hashtable key, not a position. With keys "a" and "b", Count
                // is 2, so this[0] looks up key 0, finds nothing and returns null.
                if (index < this.Fields.Count && index >= 0)
                {
                    return this.Fields[index];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if ( index < this.Fields.Count && index >= 0 )
                {
                    // Hashtable assignment adds the key if it is absent and replaces the value if
                    // it is present.
                    this.Fields[index] = value;
                }
            } 
        }
        public object GetField( int index )
        {
            return this[index];
        }
        public void SetField( int index, int value )
        {
            this[index] = value;
        }
        public void Add( object key, object value )
        {
            // Hashtable.Add throws ArgumentException if the key already exists.
            this.Fields.Add( key, value );
        }
        public void Remove( object key )
        {
            this.Fields.Remove( key );
        }
        public void Clear( )
        {
            this.Fields.Clear();
        }
    }
}
