using System;
using System.Collections.Generic;

namespace TalvoVik
{
    /// <summary>
    /// A collection that stores hitColumnHeader objects.
    /// </summary>
    public class hitColumnHeaderCollection : System.Collections.CollectionBase, ICloneable 
    {
        #region Constructors

        public hitColumnHeaderCollection()
        {
        }
        #endregion
        /// <summary>
        /// Returns the same instance that was passed in. Duplicates are kept, and CollectionBase
        /// rejects null with ArgumentNullException.
        /// </summary>
        public hitColumnHeader Add(hitColumnHeader value)
        {
            List.Add(value);
            return value;
        } 
    
        /// <summary>
        /// Adds each of the specified columns to the collection.
        /// </summary>
        /// <param name="values">The columns to add.</param>
        public void AddRange(hitColumnHeader[] values)
        {
            foreach( hitColumnHeader value in values )
                this.Add( value );
        }//AddRange
    
        /// <summary>
        /// CollectionBase removes the first match and throws ArgumentException if the value is not
        /// present.
        /// </summary>
        public void Remove(hitColumnHeader value)
        {
            List.Remove(value);
        }
    

        
        /// <summary>
        /// Inserts the column into the column collection at the specified index.
        /// </summary>
        /// <param name="index">The index to insert the column into.</param>
        /// <param name="value">The column to insert.</param>
        public void Insert( int index, hitColumnHeader value )
        {
            // index may equal Count to append. Anything larger throws ArgumentOutOfRangeException.
            List.Insert( index, value );
        }//Insert

        /// <summary>
        /// Determines if the specified column is contained within the collection.
        /// </summary>
        /// <param name="value">The column to find.</param>
        /// <returns>true if the collection contains the column; otherwise, false.</returns>
        public bool Contains( hitColumnHeader value )
        {
            // hitColumnHeader does not override Equals, so this is a reference match.
            return( List.Contains( value ) );
        }//Contains

        /// <summary>
        /// Gets the column at the specified index.
        /// </summary>
        public hitColumnHeader this[ int index ]
        {
            get
            {
                // On an empty collection any index returns null. Once there are items, an
                // out-of-range index throws ArgumentOutOfRangeException.
                if (Count >= 1)
                    return List[index] as hitColumnHeader;
                else
                    return null;
            }
        }//this
            

        /// <summary>
        /// Returns the index in the collection of the specified column.
        /// </summary>
        /// <param name="value">The column to search for in the collection.</param>
        /// <returns>The index of the column.</returns>
        public int IndexOf( hitColumnHeader value )
        {
            return( List.IndexOf( value ) );
        }//IndexOf

        /// <summary>
        /// Makes a shallow copy of the collection.
        /// </summary>
        /// <returns>Returns a copy of the collection.</returns>
        public object Clone()
        {
            // The copy shares the same header objects, so changing an item's SortType through the
            // clone changes the original too.
            hitColumnHeaderCollection value = new hitColumnHeaderCollection();
            foreach( hitColumnHeader item in this.List )
                value.Add( item );
            return value;
        }//Clone
    }
}
