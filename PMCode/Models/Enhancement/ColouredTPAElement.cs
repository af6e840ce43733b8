/*
 * Wraps a MetaDataCollection and keeps two string-to-double tables in it, stats and enhancement
 * maps, under fixed keys. Each accessor reads the stored object, turning it into a
 * Dictionary<string, double> if needed. Each setter does read, change, write back.
 */
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.Models.Enhancement
{
  public class ColouredTPAElement
  {
    public MetaDataCollection Data { get; set; }
    /// <summary>
    /// A stored Dictionary&lt;string, double&gt; is returned as the same instance. A
    /// Dictionary&lt;string, object&gt; is copied into a new dictionary. Any other object gives an
    /// empty dictionary.
    /// </summary>
    private Dictionary<string, double> FromDictionaryObject(object obj)
    {
      if (obj is Dictionary<string, double> dic) return dic;
      Dictionary<string, double> neWdict = new Dictionary<string, double>();
      if (obj is Dictionary<string, object> fromJson)
      {
        foreach (var jkv in fromJson)
        {
          // Unboxing cast: it throws InvalidCastException if a value is boxed as any type other
          // than double, such as long.
          neWdict[jkv.Key] = (double)jkv.Value;
        }
      }
      return neWdict;
    }

    private Dictionary<string, double> Stats
    {
      get
      {
        // Stores an empty table on first access so the later Get has a value to read.
        if (!Data.Contains("TPAElementStats"))
        {
          Data.Set("TPAElementStats", new Dictionary<string, double>());
        }
        return FromDictionaryObject(Data.Get("TPAElementStats"));
      }
      set
      {
        Data.Set("TPAElementStats", value);
      }
    }

    private Dictionary<string, double> Maps
    {
      get
      {
        if (!Data.Contains("EnhancementMaps"))
        {
          Data.Set("EnhancementMaps", new Dictionary<string, double>());
        }
        return FromDictionaryObject(Data.Get("EnhancementMaps"));
      }
      set
      {
        Data.Set("EnhancementMaps", value);
      }
    }


    /// <summary>
    /// Writes the table back because the getter may have returned a converted copy, and a change
    /// only to that copy would be lost.
    /// </summary>
    public void SetStats(string id, double val)
    {
      Dictionary<string, double> tmp = Stats;
      tmp[id] = val;
      Stats = tmp;
    }
    /// <summary>
    /// Throws KeyNotFoundException when id has no stat; no default value is given.
    /// </summary>
    public double getStat(string id)
    {
      return Stats[id];
    }

    public IEnumerable<string> getStatsList()
    {
      return Stats.Keys;
    }

    public void SetMap(string id, double val)
    {
      Dictionary<string, double> tmp = Maps;
      tmp[id] = val;
      Maps = tmp;
    }
    public double getMap(string id)
    {
      return Maps[id];
    }

    public IEnumerable<string> getMapList()
    {
      return Maps.Keys;
    }

    public ColouredTPAElement(MetaDataCollection n)
    {
      Data = n;
    }
  }
}
