/*
 * Holds one character's progression: level, experience, collect counts, element state, supporter
 * and element level and experience arrays, and one SaveDataStage per stage. The constructor sets
 * every supporter and element slot to 1 and creates all 12 stage records, so no array element
 * starts null. Clone copies into a fresh instance and clones each stage rather than sharing it.
 * ToByteArray and FromByteArray write and read one fixed sequence of 19 big-endian ints (76 bytes)
 * that leaves out the stage records, and ToString prints the same fields.
 */
using UnityEngine;
using System;

[Serializable]
public class SaveDataCharacter{

    /// <summary>
    /// These sizes set the array lengths, but the byte methods and ToString index supporters 0-1
    /// and elements 0-3 directly, so changing a count means editing those sequences too.
    /// </summary>
    public const int SupportMaxCount = 2;
    public const int ElementalMaxCount = 4;
    public const int StageMaxCount = 12;

    public int characterlevel = 1;
    public int experiencePt;
    public int healthCollectCount;
    public int specialCollectCount;
    public int supportCollectCount;
    public int lastElementUsed;
    public int elementUnlocked;
    public int[] supporterLevel = new int[ SupportMaxCount ];
    public int[] supporterExp = new int[ SupportMaxCount ];
    public int[] elementLevel = new int[ ElementalMaxCount ];
    public int[] elementExp = new int[ ElementalMaxCount ];
    public SaveDataStage[] stage = new SaveDataStage[ StageMaxCount ];

    public SaveDataCharacter()
    {
        for( int i = 0; i < SupportMaxCount; i++ )
        {
            supporterLevel[ i ] = 1;
            supporterExp[ i ] = 1;
        }
        for( int i = 0; i < ElementalMaxCount; i++ )
        {
            elementLevel[ i ]  = 1;
            elementExp[ i ] = 1;
        }
        for( int i = 0; i < StageMaxCount; i++ )
        {
            stage[ i ] = new SaveDataStage();
        }
    }

    /// <summary>
    /// The three loops split the indices by count. With 2, 4 and 12, the first copies slots 0-1 of
    /// all four arrays plus stages 0-1, the second copies element slots and stages 2-3, and the
    /// third copies stages 4-11. This split relies on SupportMaxCount &lt;= ElementalMaxCount &lt;=
    /// StageMaxCount.
    /// </summary>
    public SaveDataCharacter Clone()
    {
        SaveDataCharacter newData = new SaveDataCharacter();

        newData.characterlevel      = characterlevel;
        newData.experiencePt        = experiencePt;
        newData.healthCollectCount  = healthCollectCount;
        newData.specialCollectCount = specialCollectCount;
        newData.supportCollectCount = supportCollectCount;
        newData.lastElementUsed     = lastElementUsed;
        newData.elementUnlocked     = elementUnlocked;

        for( int i = 0; i < SupportMaxCount; i++ )
        {
            newData.supporterLevel[ i ] = supporterLevel[ i ];
            newData.supporterExp[ i ]   = supporterExp[ i ];
            newData.elementLevel[ i ]   = elementLevel[ i ];
            newData.elementExp[ i ]     = elementExp[ i ];
            newData.stage[ i ]          = stage[ i ].Clone();
        }
        for( int i = SupportMaxCount; i < ElementalMaxCount; i++ )
        {
            newData.elementLevel[ i ] = elementLevel[ i ];
            newData.elementExp[ i ]   = elementExp[ i ];
            newData.stage[ i ]        = stage[ i ].Clone();
        }
        for( int i = ElementalMaxCount; i < StageMaxCount; i++ )
        {
            newData.stage[ i ] = stage[ i ].Clone();
        }
        return newData;
    }

    /// <summary>
    /// Offsets 0-24 hold the seven scalars, 28-40 supporter level then exp, 44-56 element levels
    /// and 60-72 element exp; FromByteArray reads these exact offsets.
    /// </summary>
    public byte[] ToByteArray()
    {
        System.Collections.Generic.List< byte > ba = new System.Collections.Generic.List< byte >();
        
        ByteAddInt( ref ba, characterlevel );
        ByteAddInt( ref ba, experiencePt );
        ByteAddInt( ref ba, healthCollectCount );
        ByteAddInt( ref ba, specialCollectCount );
        ByteAddInt( ref ba, supportCollectCount );
        ByteAddInt( ref ba, lastElementUsed );
        ByteAddInt( ref ba, elementUnlocked );
        ByteAddInt( ref ba, supporterLevel[0] );
        ByteAddInt( ref ba, supporterLevel[1] );
        ByteAddInt( ref ba, supporterExp[0] );
        ByteAddInt( ref ba, supporterExp[1] );
        ByteAddInt( ref ba, elementLevel[0] );
        ByteAddInt( ref ba, elementLevel[1] );
        ByteAddInt( ref ba, elementLevel[2] );
        ByteAddInt( ref ba, elementLevel[3] );
        ByteAddInt( ref ba, elementExp[0] );
        ByteAddInt( ref ba, elementExp[1] );
        ByteAddInt( ref ba, elementExp[2] );
        ByteAddInt( ref ba, elementExp[3] );

        return ba.ToArray();
    }

    /// <summary>
    /// Appends four bytes, most significant first: 258 gives 00 00 01 02, and -1 gives FF FF FF FF
    /// because the mask keeps just the low 8 bits of each shift.
    /// </summary>
    void ByteAddInt( ref System.Collections.Generic.List< byte > ba, int data )
    {
        ba.Add( ( byte )( ( data >> 24 ) & 0xFF ) );
        ba.Add( ( byte )( ( data >> 16 ) & 0xFF ) );
        ba.Add( ( byte )( ( data >>  8 ) & 0xFF ) );
        ba.Add( ( byte )( ( data       ) & 0xFF ) );
    }

    /// <summary>
    /// Needs at least 76 bytes. A shorter array throws IndexOutOfRangeException after the earlier
    /// fields are already set, and stage records stay unchanged either way.
    /// </summary>
    public void FromByteArray( byte[] byteArray )
    {
        characterlevel      = ByteArrayToInt( byteArray, 0 );
        experiencePt        = ByteArrayToInt( byteArray, 4 );
        healthCollectCount  = ByteArrayToInt( byteArray, 8 );
        specialCollectCount = ByteArrayToInt( byteArray, 12 );
        supportCollectCount = ByteArrayToInt( byteArray, 16 );
        lastElementUsed     = ByteArrayToInt( byteArray, 20 );
        elementUnlocked     = ByteArrayToInt( byteArray, 24 );
        supporterLevel[0]   = ByteArrayToInt( byteArray, 28 );
        supporterLevel[1]   = ByteArrayToInt( byteArray, 32 );
        supporterExp[0]     = ByteArrayToInt( byteArray, 36 );
        supporterExp[1]     = ByteArrayToInt( byteArray, 40 );
        elementLevel[0]     = ByteArrayToInt( byteArray, 44 );
        elementLevel[1]     = ByteArrayToInt( byteArray, 48 );
        elementLevel[2]     = ByteArrayToInt( byteArray, 52 );
        elementLevel[3]     = ByteArrayToInt( byteArray, 56 );
        elementExp[0]       = ByteArrayToInt( byteArray, 60 );
        elementExp[1]       = ByteArrayToInt( byteArray, 64 );
        elementExp[2]       = ByteArrayToInt( byteArray, 68 );
        elementExp[3]       = ByteArrayToInt( byteArray, 72 );
    }

    /// <summary>
    /// Each shift moves the earlier bytes up, so the first byte ends in the top 8 bits: 00 00 01 02
    /// gives 258, and FF FF FF FF gives -1 because the top bit becomes the sign.
    /// </summary>
    int ByteArrayToInt( byte[] byteArray, int id )
    {
        int data;
        data = byteArray[ id ]; data = ( data << 8 ) | byteArray[ id + 1 ];
        data = ( data << 8 ) | byteArray[ id + 2 ];
        data = ( data << 8 ) | byteArray[ id + 3 ];
        return data;
    }

    public override string ToString()
    {
        return "[SaveDataCharacter]"
               + "\nLevel:\t" + characterlevel
               + "\nExp:\t"   + experiencePt
               + "\nHP Lvl:\t"  + healthCollectCount
               + "\nSPE Lvl:\t" + specialCollectCount
               + "\nSUP Lvl:\t" + supportCollectCount
               + "\nELEM LastUsed:\t"  + lastElementUsed
               + "\nELEM Unlocked:\t"  + elementUnlocked
               + "\nSUPR1 Lvl:\t" + supporterLevel[0]
               + "\nSUPR2 Lvl:\t" + supporterLevel[1]
               + "\nSUPR1 Exp:\t" + supporterExp[0]
               + "\nSUPR2 Exp:\t" + supporterExp[1]
               + "\nELEM1 Lvl:\t" + elementLevel[0]
               + "\nELEM2 Lvl:\t" + elementLevel[1]
               + "\nELEM3 Lvl:\t" + elementLevel[2]
               + "\nELEM4 Lvl:\t" + elementLevel[3]
               + "\nELEM1 Exp:\t" + elementExp[0]
               + "\nELEM2 Exp:\t" + elementExp[1]
               + "\nELEM3 Exp:\t" + elementExp[2]
               + "\nELEM4 Exp:\t" + elementExp[3];
    }
}
