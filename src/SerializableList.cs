/*
 * Wraps a list in an Elements property, the shape Datatable deserializes into when XML attribute
 * overrides are set.
 */
using System.Collections.Generic;

public class SerializableList <T>
{
    #region Constructors and Destructor

    public SerializableList ()
    {
    }

    #endregion Constructors 

    #region Properties (1) 

    public List<T> Elements
    {
        get;
        set;
    }
    #endregion Properties 
}
