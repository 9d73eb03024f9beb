/*
 * Holds the counters for one play session in ObscuredTypes wrappers, and lets other code read,
 * overwrite or add to any public field or property by its name through reflection. Every
 * name-based method resolves a name the same way: it tries a public field first and then a public
 * property, so a field hides a property of the same name. CreditStat adds a float to numeric
 * members and rounds it up for integer kinds. SetStat and GetStat need the caller's type to match
 * the member's declared type exactly. The enemies and obstacles totals are computed on demand from
 * their component counters.
 */
using UnityEngine;
using System;
using System.Reflection;
using PreviewLabs;

using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class PlayStatsSecure
{
    /// <summary>
    /// Only the constructors set startTime, and they use the local clock (DateTime.Now), not UTC;
    /// endTime is not assigned anywhere in this class.
    /// </summary>
    public DateTime startTime,endTime;
    
    public ObscuredInt levelID = 0;
    public ObscuredFloat elapsedTime = 0;

    /// <summary>
    /// Read-only sum of the three enemy counters; for example, collectors 2, guards 1 and flyers 3
    /// give 6. It has no setter, so CreditStat and SetStat find it by name but leave it unchanged.
    /// </summary>
    public int enemies{
        get {   
            return collectors.GetDecrypted() + guards.GetDecrypted() + flyers.GetDecrypted();
        }
    }

    /// <summary>
    /// Read-only sum of pitStomps, stingers, crystals and sinkHoles, recomputed on every read, so
    /// it always matches its parts.
    /// </summary>
    public int obstacles{
        get{
            return pitStomps.GetDecrypted() + stingers.GetDecrypted() + crystals.GetDecrypted() + sinkHoles.GetDecrypted();
        }
    }

    public ObscuredInt score = 0;
    public ObscuredInt stars = 0;
    public ObscuredUShort bonusScore = 0;

    public ObscuredUShort giantStars = 0;
    public ObscuredUShort surprises = 0;
    public ObscuredUShort collectableItems = 0;

    public ObscuredUShort swipeUp;
    public ObscuredUShort swipeDown;
    public ObscuredUShort swipeLeft;
    public ObscuredUShort swipeRight;

    public ObscuredUShort collectors = 0;
    public ObscuredUShort guards = 0;
    public ObscuredUShort flyers = 0;

    public ObscuredUShort syncedTakeDowns = 0;
    public ObscuredUShort goldenEnemies = 0;
    public ObscuredUShort stomps = 0;
    public ObscuredUShort pitStomps = 0;
    public ObscuredUShort wallRuns = 0;
    public ObscuredUShort maxSpeed;
    public ObscuredUShort flyerRides = 0;
    public ObscuredUShort rocketBoosts = 0;
    public ObscuredUShort starSpeed = 0;

  
    public ObscuredUShort crystals = 0;
    public ObscuredUShort sinkHoles = 0;
    public ObscuredUShort struggleFailed = 0;
    public ObscuredUShort stingers = 0;
    public ObscuredUShort stung = 0;

    public ObscuredUShort magnets = 0;
    public ObscuredUShort multipliers = 0;
    public ObscuredUShort shields = 0;
    public ObscuredUShort revives = 0;
    public ObscuredUShort replays = 0;

    public ObscuredUShort highestStreak = 0;
    public ObscuredUShort streakCount = 0;

    public ObscuredUShort fails = 0;
    public ObscuredUShort failByLaser = 0;

    public ObscuredUShort tutorials = 0;
    public ObscuredUShort objectivesCompleted = 0;
    public ObscuredUShort quickEvades = 0;
    public ObscuredUShort inAirMoves = 0;

    public ObscuredFloat distance = 0;
    public ObscuredFloat levelDuration = 0;

    public ObscuredByte paused = 0;
    public ObscuredByte musicMuted = 0;
    public ObscuredByte soundMuted = 0;
    
    //generated stats
    public ObscuredUShort starsGenerated = 0;
    public ObscuredUShort obstacleGenerated = 0;
    public ObscuredUShort powerupsGenerated = 0;

    public ObscuredUShort modulesPlayed = 0;
    public ObscuredString lastModulePlayed;

    //end of level stats
    public ObscuredBool levelComplete = false;
    public ObscuredByte levelCompleteWithFlyer = 0;

    public ObscuredByte portal = 0;
    public ObscuredFloat portalTime = 0;
    public ObscuredString character;

    public PlayStatsSecure()
    {
        startTime = DateTime.Now;
    }

    public PlayStatsSecure(ushort levelId)
    {
        startTime = DateTime.Now;
        levelID = levelId;
    }

    /// <summary>
    /// Adds val to the member named memberName, choosing the arithmetic by the member's declared
    /// type. Float kinds take val as it is; integer kinds take Mathf.CeilToInt(val), so 0.2 credits
    /// 1 and -0.5 credits 0. Unknown names, read-only properties and types not listed below, such
    /// as ObscuredString or ObscuredBool, are ignored without error.
    /// </summary>
    public void CreditStat(string memberName,float val){

        // GetField with no binding flags matches only public fields, and the match is
        // case-sensitive.
        MemberInfo mi = GetType().GetField(memberName);

        if(mi == null)
            mi = GetType().GetProperty(memberName);

        if(mi == null)
            return;
        
        if(mi.MemberType == System.Reflection.MemberTypes.Field)
        {
  
            FieldInfo fi = (FieldInfo)mi;

            if(fi.FieldType == typeof(float))
            {
                fi.SetValue(this,(float)fi.GetValue(this)+val);
            }
            else if(fi.FieldType == typeof(int))
            {
                fi.SetValue(this,(int)fi.GetValue(this)+Mathf.CeilToInt(val));
            }
            else if(fi.FieldType == typeof(ushort))
            {
                fi.SetValue(this,(ushort)((ushort)fi.GetValue(this)+(ushort)Mathf.CeilToInt(val)));
            }
            else if(fi.FieldType == typeof(byte))
            {
                fi.SetValue(this,(byte)fi.GetValue(this)+(byte)Mathf.CeilToInt(val));
            }
            else if( fi.FieldType == typeof(ObscuredFloat))
            {
                // Each Obscured branch reads the current value, adds through the wrapper's own
                // operator and stores the sum with SetValue.
                ObscuredFloat x = (ObscuredFloat)fi.GetValue(this);
                x += val;
                fi.SetValue(this,x);
            }
            else if( fi.FieldType == typeof(ObscuredInt))
            {
                ObscuredInt x = (ObscuredInt)fi.GetValue(this);
                x += Mathf.CeilToInt(val);
                fi.SetValue(this,x);
            }
            else if(fi.FieldType == typeof(ObscuredShort))
            {
                ObscuredShort x = (ObscuredShort)fi.GetValue(this);
                x += (short)Mathf.CeilToInt(val);
                fi.SetValue(this,x);
            }
            else if(fi.FieldType == typeof(ObscuredUInt))
            {
                ObscuredUInt x = (ObscuredUInt)fi.GetValue(this);
                x += (uint)Mathf.CeilToInt(val);
                fi.SetValue(this,x);
            }
            else if(fi.FieldType == typeof(ObscuredUShort))
            {
                ObscuredUShort x = (ObscuredUShort)fi.GetValue(this);
                // val is rounded up before it is added, so crediting 2.1 to stomps when it holds 4
                // gives 4 + 3 = 7.
                x += (ushort)Mathf.CeilToInt(val);
                fi.SetValue(this,x);
            }
            else if(fi.FieldType == typeof(ObscuredByte))
            {
                ObscuredByte x = (ObscuredByte)fi.GetValue(this);
                x += (byte)Mathf.CeilToInt(val);
                fi.SetValue(this,x);
            }
            
        }
        else if(mi.MemberType == System.Reflection.MemberTypes.Property)
        {

            System.Reflection.PropertyInfo pi = (System.Reflection.PropertyInfo)mi;
            
            // Properties without a setter, such as enemies and obstacles, fall through here and
            // nothing is credited.
            if(pi.CanWrite)
            {
                if(pi.PropertyType == typeof(float))
                {
                    pi.SetValue(this,(float)pi.GetValue(this,null)+val,null);
                }
                else if(pi.PropertyType == typeof(int))
                {
                    pi.SetValue(this,(int)pi.GetValue(this,null)+Mathf.CeilToInt(val),null);
                }
                else if(pi.PropertyType == typeof(byte))
                {
                    pi.SetValue(this,(byte)pi.GetValue(this,null)+(byte)Mathf.CeilToInt(val),null);
                }
                else if(pi.PropertyType == typeof(short))
                {
                    pi.SetValue(this,(ushort)((ushort)pi.GetValue(this,null)+(ushort)Mathf.CeilToInt(val)),null);
                }
            }
        }
    }

    /// <summary>
    /// Resolves memberName in the same field-then-property order as CreditStat and returns the
    /// declared type, or null when no public member has that name. The result tells a caller which
    /// T GetStat or SetStat will accept.
    /// </summary>
    public Type GetStatType(string memberName){

        MemberInfo mi = GetType().GetField(memberName);

        if(mi == null)
            mi = GetType().GetProperty(memberName);

        if(mi != null)
        {
            if(mi.MemberType == System.Reflection.MemberTypes.Field)
            {
                return ((FieldInfo)mi).FieldType;
            } 
            else if (mi.MemberType == System.Reflection.MemberTypes.Property)
            {
                return ((PropertyInfo)mi).PropertyType;
            }
        }

        return null;

    }
    

     /// <summary>
     /// An unknown name returns default(T) instead of throwing; for a numeric T that value looks
     /// the same as a real zero counter.
     /// </summary>
     public T GetStat<T>(string memberName){

        var memberInfo = GetMemberInfo(memberName);
        
         if(memberInfo == null)
             return default(T);
        
        return GetStat<T>(memberInfo);
     }
    
    /// <summary>
    /// The cast unboxes the stored value, so T must be the member's declared type.
    /// GetStat&lt;ObscuredUShort&gt;("stomps") works, while GetStat&lt;int&gt;("stomps") throws
    /// InvalidCastException; for enemies, which is an int, GetStat&lt;int&gt; works.
    /// </summary>
    public T GetStat<T>(MemberInfo memberInfo){
        


            if( memberInfo.MemberType == System.Reflection.MemberTypes.Field)
            {
                FieldInfo fieldInfo = memberInfo as FieldInfo;
                if(fieldInfo != null)
                {
                    
                    return (T)fieldInfo.GetValue(this);
                }
            }
            else if(memberInfo.MemberType == System.Reflection.MemberTypes.Property)
            {
                PropertyInfo propertyInfo = memberInfo as PropertyInfo;
                // A write-only property returns default(T) rather than throwing.
                if(propertyInfo != null && propertyInfo.CanRead)
                {
                    return (T)propertyInfo.GetValue(this,null);
                }
            }
        

        return default(T);


    }

    /// <summary>
    /// Lets a caller reuse a PropertyInfo cached from GetMemberInfo without repeating the name
    /// lookup; the same exact-type cast rule applies.
    /// </summary>
    public T GetStat<T>(PropertyInfo propertyInfo){
         return (T)propertyInfo.GetValue(this,null);
    }

    public T GetStat<T>(FieldInfo fieldInfo){
        return (T)fieldInfo.GetValue(this);
    }

    /// <summary>
    /// Uses the field-first, then property lookup shared by the other name-based methods, and
    /// returns null when neither exists.
    /// </summary>
    public MemberInfo GetMemberInfo(string memberName)
    {
        MemberInfo mi = GetType().GetField(memberName);

        if(mi == null)
            mi = GetType().GetProperty(memberName);

        return mi;
    }
    

    /// <summary>
    /// Overwrites the named member only when its declared type is exactly T; a type mismatch, an
    /// unknown name or a read-only property is skipped silently. For example,
    /// SetStat&lt;ObscuredUShort&gt;("stomps", 3) stores 3, but SetStat&lt;int&gt;("stomps", 3)
    /// does nothing.
    /// </summary>
    public void SetStat<T>(string memberName,T val){

        MemberInfo mi = GetType().GetField(memberName);

        if(mi == null)
            mi = GetType().GetProperty(memberName);

        if(mi == null)
            return;

         if(mi.MemberType == System.Reflection.MemberTypes.Field)
        {
            FieldInfo fi = (FieldInfo)mi;
            
            if( fi.FieldType == typeof(T))
            {
                fi.SetValue(this,val);
            }
        }
        else if(mi.MemberType == System.Reflection.MemberTypes.Property)
        {
            PropertyInfo pi = (PropertyInfo)mi;
            if(pi.CanWrite && pi.PropertyType == typeof(T))
            {
                pi.SetValue(this,val,null);
            }
        }
       
    }

}
