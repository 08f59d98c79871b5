/*
 * Holds one stage's record: two checkpoint ids, best time, best combo and chest count. It has a
 * Clone that copies all five values and a 20-byte big-endian byte form.
 */
using UnityEngine;
using System;

[Serializable]
public class SaveDataStage{

    public int checkPtID = -1;
    public int supportCheckPtID = -1;
    public int bestTime = 999999;
    public int bestCombo = 0;
    public int chestCollection = 0;

    public SaveDataStage()
    {

    }

    /// <summary>
    /// All fields are ints, so the copy is fully independent, and changing the clone leaves this
    /// record as it was.
    /// </summary>
    public SaveDataStage Clone()
    {
        SaveDataStage newData = new SaveDataStage();

        newData.checkPtID = checkPtID;
        newData.supportCheckPtID = supportCheckPtID;
        newData.bestTime = bestTime;
        newData.bestCombo = bestCombo;
        newData.chestCollection = chestCollection;

        return newData;
    }

    /// <summary>
    /// Five ints at offsets 0, 4, 8, 12 and 16, in the same big-endian encoding SaveDataCharacter
    /// uses; FromByteArray reads them back in that order.
    /// </summary>
    public byte[] ToByteArray()
    {
        System.Collections.Generic.List< byte > ba = new System.Collections.Generic.List< byte >();
        
        ByteAddInt( ref ba, checkPtID );
        ByteAddInt( ref ba, supportCheckPtID );
        ByteAddInt( ref ba, bestTime );
        ByteAddInt( ref ba, bestCombo );
        ByteAddInt( ref ba, chestCollection );

        return ba.ToArray();
    }

    private void ByteAddInt( ref System.Collections.Generic.List< byte > ba, int data )
    {
        ba.Add( ( byte )( ( data >> 24 ) & 0xFF ) );
        ba.Add( ( byte )( ( data >> 16 ) & 0xFF ) );
        ba.Add( ( byte )( ( data >>  8 ) & 0xFF ) );
        ba.Add( ( byte )( ( data       ) & 0xFF ) );
    }

    /// <summary>
    /// Needs at least 20 bytes. A shorter array throws IndexOutOfRangeException partway through,
    /// after earlier fields have already been overwritten.
    /// </summary>
    public void FromByteArray( byte[] byteArray )
    {
        checkPtID = ByteArrayToInt( byteArray, 0 );
        supportCheckPtID = ByteArrayToInt( byteArray, 4 );
        bestTime = ByteArrayToInt( byteArray, 8 );
        bestCombo = ByteArrayToInt( byteArray, 12 );
        chestCollection = ByteArrayToInt( byteArray, 16 );
    }

    /// <summary>
    /// Example: bytes 00 0F 42 3F give 999999, the default bestTime.
    /// </summary>
    private int ByteArrayToInt( byte[] byteArray, int id )
    {
        int data;
        data = byteArray[ id ]; data = ( data << 8 ) | byteArray[ id + 1 ];
        data = ( data << 8 ) | byteArray[ id + 2 ];
        data = ( data << 8 ) | byteArray[ id + 3 ];
        return data;
    }

    public override string ToString()
    {
        return "[SaveDataStage]"
               + "\nCheckPt ID:\t" + checkPtID
               + "\nSupportCheckPt ID:\t" + supportCheckPtID
               + "\nBest Time:\t" + bestTime
               + "\nBest Combo:\t" + bestCombo
               + "\nChest Collection:\t" + chestCollection;
    }

}
