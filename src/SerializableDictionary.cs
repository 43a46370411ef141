using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class SerializableDictionary<TKey, TVal> : Dictionary<TKey, TVal>
{
    public SerializableDictionary()
    {
    }

    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
