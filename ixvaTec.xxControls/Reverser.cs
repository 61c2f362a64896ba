using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Reflection;

namespace ixvaTec.xxControls
{
    #region Common Class
    /// <summary>
    /// Reverser.cs
    /// </summary>
    public class Reverser<T> : IComparer<T>
    {
        #region Private Fields
        ///<summary>
        ///Reverser._type is Type
        ///</summary>
        private Type _type;
        ///<summary>
        ///Reverser.info is ReverserInfo
        ///</summary>
        private ReverserInfo info;
        #endregion

        #region Public ReverserInfo
        /// <summary>
        /// method Reverser,
        /// Constructor
        /// </summary>
        /// <param name="_type">Type</param>
        /// <param name="_name">FieldName</param>
        /// <param name="_direction">SortDirection</param>
        public Reverser(Type _type, string _name, string _direction)
        {
            this._type = _type;
            // info is a struct field, so its members can be assigned in place.
            this.info.name = _name;
            // Lower-cased, so "ASC" sorts ascending.
            this.info.direction = _direction.ToLower();
        }
        /// <summary>
        /// method Reverser,
        /// Constructor
        /// </summary>
        /// <param name="_className">ClassName</param>
        /// <param name="_name">FieldName</param>
        /// <param name="_direction">SortDirection</param>
        public Reverser(string _className, string _name, string _direction)
        {
            try
            {
                // Throws if the type cannot be found. A plain name is searched only in the calling
                // assembly and mscorlib, so other types need an assembly-qualified name.
                this._type = Type.GetType(_className, true);
                this.info.name = _name;
                this.info.direction = _direction.ToLower();
            }
            catch (Exception ex)
            {
                // Rewrapped as a plain Exception that carries only the message.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// method Reverser,
        /// Constructor
        /// </summary>
        /// <param name="_t">Object</param>
        /// <param name="_name">FieldName</param>
        /// <param name="_direction">SortDirection</param>
        public Reverser(T _t, string _name, string _direction)
        {
            // Uses the runtime type of the instance, which may derive from T. A null instance
            // throws.
            this._type = _t.GetType();
            this.info.name = _name;
            // The direction is not lower-cased here, so only an exact "asc" sorts ascending.
            this.info.direction = _direction;
        }
        #endregion

        #region IComparer<T> 成员
        ///<summary>
        ///method Comparer.Compare
        ///Component generals in sequence
        ///</summary>
        ///<returns>0:x-equal y,-1:x&lt;y,1:x&gt;y</returns>
        ///<param name="t1">"Component"</param>
        ///<param name="t2">"Component"</param>
        int IComparer<T>.Compare(T t1, T t2)
        {
            //get the Value of the t1, t2
            object tt1 = this._type.InvokeMember(this.info.name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, t1, null);

            // Reads a public instance property by name. A missing property throws on the first
            // comparison.
            object tt2 = this._type.InvokeMember(this.info.name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, t2, null);

            // Any direction but "asc" sorts descending, by swapping the operands.
            if (this.info.direction != "asc")
            {
                Swap(ref tt1, ref tt2);
            }

            // Strings compare ignoring case under the current culture, so "a" equals "A" and "a"
            // precedes "B". Other values compare through IComparable, and null sorts first.
            return new System.Collections.CaseInsensitiveComparer().Compare(tt1, tt2);

        }
        #endregion

        #region Public Method
        ///<summary>
        ///method Reverser.Swap,
        ///swapt the two member
        ///</summary>
        ///<param name="x">"object x"</param>
        ///<param name="y">"object y"</param>
        private void Swap(ref object x, ref object y)
        {
            object temp = x;
            x = y;
            y = temp;
        }
        #endregion

    }

    /// <summary>
    /// ReverserInfo.cs
    /// </summary>
    public struct ReverserInfo
    {
        /// <summary>
        /// ReverserInfo.target
        /// </summary>
        public enum Target
        {
            Customer = 0,
            From,
            Field,
            Server
        }
        /// <summary>
        /// name
        /// </summary>
        public string name;
        /// <summary>
        /// direction
        /// </summary>
        public string direction;
        /// <summary>
        /// target
        /// </summary>
        public Target target;
    }
    #endregion
}
