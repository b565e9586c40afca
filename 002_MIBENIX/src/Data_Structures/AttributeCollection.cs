using System;
using System.Collections.Generic;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A serializable dictionary with object keys and values; the protected constructor below is
    /// required so binary deserialization can rebuild the entries.
    /// </summary>
    [Serializable]
    public class AttributeCollection : Dictionary<object, object>
    {
        #region construction
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeCollection"/> class.
        /// </summary>
        public AttributeCollection() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeCollection"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The context.</param>
        protected AttributeCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
        #endregion
    }
}
