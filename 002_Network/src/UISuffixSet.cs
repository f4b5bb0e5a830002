/*
 * Parses a file name into a base name plus a set of UISuffix flags and expands a flag set into
 * ordered fallback sets. The file-name constructor builds a set, and the two downgrade methods
 * count its byte mask down toward None. While counting, they drop any candidate that carries
 * Retina, VIP or HD when this set lacks that flag. AllCombinations reuses DowngradedVersions on
 * the union of every enum value, and ToString writes a set back out as '@' suffixes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public struct UISuffixSet
{
    public readonly UISuffix Set;

    public UISuffixSet( UISuffix _Set ) {
        Set = _Set;
    }

    /// <summary>
    /// The name is lowercased and split on '@'; the first piece becomes _Name, and each later piece
    /// that equals some value's ToFilenameSuffix() adds that flag. Pieces matching no value are
    /// ignored.
    /// </summary>
    public UISuffixSet( string _FileName, out string _Name ) {
        Set = UISuffix.None;
        var tmSplit = Path.GetFileNameWithoutExtension(_FileName.ToLowerInvariant()).Split('@');
        _Name = tmSplit[0];
        if (tmSplit.Length > 0) {
            for (int i = 1; i < tmSplit.Length; i++) {
                foreach (var v in Enum.GetValues(typeof(UISuffix))) {
                    if ( tmSplit[i] == ( (UISuffix)v ).ToFilenameSuffix() ) {
                        Set |= (UISuffix)v;
                    }
                }
            }
        }
    }

    public bool HasRetina { get { return (Set & UISuffix.Retina) != 0; } }
    public bool HasVIP { get { return (Set & UISuffix.VIP) != 0; } }
    public bool HasHD { get { return ( Set & UISuffix.HD ) != 0; } }

    /// <summary>
    /// The HD bit is cleared before counting, so the first entry is this set without HD and the
    /// count-down starts below that mask.
    /// </summary>
    public UISuffixSet[] DowngradedVersionsForSprites() {
        var tmRetSet = new List<UISuffixSet>();
        // Casting to byte keeps only the low eight bits of the flags.
        byte tmMask = (byte)Set;
        tmMask = (byte)(tmMask & ~((byte)UISuffix.HD)); // remove HD flag
        tmRetSet.Add(new UISuffixSet((UISuffix)tmMask));
        while ( tmMask > 0 ) {
            tmMask--;
            var tmSuffix = (UISuffix)tmMask;
            if ( !HasRetina && ( tmSuffix & UISuffix.Retina ) != 0 ) continue;
            if ( !HasVIP && ( tmSuffix & UISuffix.VIP ) != 0 ) continue;
            if ( !HasHD && ( tmSuffix & UISuffix.HD ) != 0 ) continue;
            tmRetSet.Add(new UISuffixSet(tmSuffix));
        }
        tmRetSet.Add(new UISuffixSet(UISuffix.None));
        return tmRetSet.ToArray();
    }

    public UISuffixSet[] DowngradedVersions() {
        var tmRetSet = new List<UISuffixSet>();
        tmRetSet.Add(this);
        byte tmMask = (byte)Set;
        // Candidates run in descending numeric order, so sets with higher bits come first; only
        // Retina, VIP and HD are checked.
        while ( tmMask > 0 ) {
            tmMask--;
            var tmSuffix = (UISuffix)tmMask;
            if ( !HasRetina && ( tmSuffix & UISuffix.Retina ) != 0 ) continue;
            if ( !HasVIP && ( tmSuffix & UISuffix.VIP ) != 0 ) continue;
            if ( !HasHD && ( tmSuffix & UISuffix.HD ) != 0 ) continue;
            tmRetSet.Add(new UISuffixSet(tmSuffix));
        }
        tmRetSet.Add(new UISuffixSet(UISuffix.None));
        return tmRetSet.ToArray();
    }

    public static UISuffixSet[] AllCombinations() {
        var tmMask = UISuffix.None;
        foreach ( var v in Enum.GetValues(typeof(UISuffix)) ) {
            tmMask |= (UISuffix)v;
        }
        var tmGlobalSet = new UISuffixSet(tmMask);
        // The global set holds every flag, so no candidate is skipped.
        return tmGlobalSet.DowngradedVersions();
    }

    public override string ToString() {
        var tmResult = string.Empty;
        // A None value adds nothing, since masking with zero is always zero.
        foreach ( var v in Enum.GetValues(typeof(UISuffix)) ) {
            if ( ( Set & (UISuffix)v ) != 0) {
                tmResult += ((UISuffix)v).ToFilenameSuffix("@");
            }
        }
        return tmResult;
    }

}
