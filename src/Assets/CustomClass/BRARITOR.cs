using UnityEngine;
using System;

// A utility for various consistently-used functions
public class BRARITOR
{
    public static void Log( params System.Object[] para )
    {
    }
}
