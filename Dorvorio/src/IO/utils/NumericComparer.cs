/*
 * Provides comparers that delegate string ordering to StringLogicalComparer, in a non-generic form
 * and a generic form.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dorvorio.IO.utils
{
public class NumericComparer : IComparer
{    
    public NumericComparer() { }

    public int Compare(object x, object y)
    {
        // When either argument is not a string, this returns -1 whatever the argument order.
        if ((x is string) && (y is string))
        {
            return (StringLogicalComparer.Compare((string)x, (string)y));
        }
        else
        {
            //punt! This will be seen as an error in sorting
            return -1;
        }
    }
}


public class NumericStringComparer : IComparer<string>
{    
    public NumericStringComparer() { }

    /// <summary>
    /// Passes both strings, including nulls, to StringLogicalComparer unchanged.
    /// </summary>
    public int Compare(string x, string y)
    {
        return (StringLogicalComparer.Compare(x, y));
    }
}
}
