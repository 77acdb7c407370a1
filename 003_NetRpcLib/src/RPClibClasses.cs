/*
 * Serializable data classes made of public fields, which carry variants, events, media, drug,
 * state and service records. Only two classes have methods. VariantData can overwrite itself with
 * another variant's fields and convert its string value to and from bytes through
 * DataSerialization.DefaultEncoding. DrugAdminInfo.deepCopy clones a drug entry and builds fresh
 * UnitValue objects. ParameterListEntry pairs an id with a VariantData, and StateInfo and
 * ExtendedStateInfo extend NamedId by inheritance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

using NetCommonLib;
using NetDataLib;
using System.Text;


namespace NetRpcLib
{
    /// <summary>
    /// One name and number pair of an enumeration; VariantData keeps an array of these in
    /// mEnumEntriesList.
    /// </summary>
    [Serializable]
    public class EnumData
    {
        public String mEnumName;
        public Int32 mEnumValue;
    }

    [Serializable]
    public class VariantData
    {
        /// <summary>
        /// Copies every field of newData onto this instance, so an existing object keeps its
        /// identity but takes on new contents. A null newData throws NullReferenceException on the
        /// first line.
        /// </summary>
        public void Update(VariantData newData)
        {
            mHostName = newData.mHostName;
            mParameterName = newData.mParameterName;
            mDescription = newData.mDescription;
            mValue = newData.mValue;
            mParameterType = newData.mParameterType;
            mVariantType = newData.mVariantType;
            mClientAccessRight = newData.mClientAccessRight;
            mServerAccessRight = newData.mServerAccessRight;
            mSendBehavior = newData.mSendBehavior;
            mIntegerRangeMin = newData.mIntegerRangeMin;
            mIntegerRangeMax = newData.mIntegerRangeMax;
            mRealDeadBand = newData.mRealDeadBand;
            mRealRangeMin = newData.mRealRangeMin;
            mRealRangeMax = newData.mRealRangeMax;
            mTraceOn = newData.mTraceOn;
            // The array is assigned by reference, not copied, so after Update both objects hold
            // the same array and a change to one's entries shows in the other.
            mEnumEntriesList = newData.mEnumEntriesList;
        }

        /// <summary>
        /// Encodes mValue with DataSerialization.DefaultEncoding. SetValueBytes decodes with the
        /// same encoding, so a round trip gives back the original string whenever that encoding can
        /// represent all of its characters.
        /// </summary>
        public byte[] GetValueBytes()
        {
            return DataSerialization.DefaultEncoding.GetBytes(mValue);
        }

        /// <summary>
        /// Replaces only mValue with the decoded text of bytes; every other field is left as it
        /// was.
        /// </summary>
        public void SetValueBytes(byte[] bytes)
        {
            mValue = DataSerialization.DefaultEncoding.GetString(bytes);
        }
        public String mHostName;
        public String mParameterName;
        public String mDescription;
        /// <summary>
        /// The value is held as a string whatever mVariantType says, which is why the byte methods
        /// above need only a text encoding.
        /// </summary>
        public String mValue;
        public Int32 mParameterType;
        public Int32 mVariantType;
        public Int32 mClientAccessRight;
        public Int32 mServerAccessRight;
        public Int32 mSendBehavior;
        /// <summary>
        /// Integer bounds sit beside the real bounds and dead band; nothing in this class checks
        /// that a min is at most its max or that mValue lies in either range.
        /// </summary>
        public Int32 mIntegerRangeMin;
        public Int32 mIntegerRangeMax;
        public double mRealDeadBand;
        public double mRealRangeMin;
        public double mRealRangeMax;
        public bool mTraceOn;
        public EnumData[] mEnumEntriesList;
    }

    [Serializable]
    public class ParameterListEntry
    {
        public Int32 mId; // Communication Point (ComPoint)
        public VariantData mData;
    }


    [Serializable]
    public class LogArgument
    {
        public string name;
        public string value;
    }
                                                                                

    [Serializable]
    public class EventValue
    {
        public string eventId;
        public string[] values;
    }


    [Serializable]
    public class EventKeyAndValues
    {
        public string eventId;
        /// <summary>
        /// Differs from EventValue only by this uint key next to eventId and values.
        /// </summary>
        public uint eventKey;
        public string[] values;
    }


    /// <summary>
    /// A bare KeyValuePair inside this namespace names this class, because the
    /// System.Collections.Generic one takes two type arguments and is a different type.
    /// </summary>
    [Serializable]
    public class KeyValuePair
    {
        public string key;
        public string value;
    }


    [Serializable]
    public class ParameterSettingInfo
    {
        public string parameterEnumName;
        public string value;
        public string setTypeEnumName;
        public Int32  setTrendDurationSeconds;
        public string setTrendTypeEnumName;
        public Int32  setDelaySeconds;
    }

    
    [Serializable]
    public class EventInfo
    {
        public String eventId;
        public String[] values;
        public Int32 count;
        public bool hasSensorOnManikin;
        public bool foundInScenario;   // indicates that we executed an event that was in the planned scenario
    }


    /// <summary>
    /// Shares its first five fields with MediaAction, whose extra fields add a name, delay, size
    /// and closing options.
    /// </summary>
    [Serializable]
    public class XRayAction
    {
        public String fileName;
        public int introduceTime;
        public Int64 introduceTimeReal;
        public bool showed;
        public int index;
    }

    [Serializable]
    public class MediaAction
    {
        public enum MediaSize
        {
            /// <summary>
            /// HIDDEN is fixed at 0 and the rest follow in order: CONTROLS_ONLY is 1, NORMAL 2,
            /// FIT_TO_SCREEN 3 and FULL_SCREEN 4. Inserting a member shifts every later number.
            /// </summary>
            HIDDEN = 0,
            CONTROLS_ONLY,
            NORMAL,
            FIT_TO_SCREEN,
            FULL_SCREEN
        }

        public enum MediaType
        {
            /// <summary>
            /// There are no explicit values, so RADIOLOGY is 0, OTHER_FILE 1 and LAB 2.
            /// </summary>
            RADIOLOGY,
            OTHER_FILE,
            LAB
        }

        public String fileName;
        public Int32 introduceTime;
        public Int64 introduceTimeReal;
        public bool showed;
        public Int32 index;
        public String mediaName;

        public Int32 delay;
        public String autoreportId;

        /// <summary>
        /// A MediaAction whose mediaSize is never set holds HIDDEN, because that is the 0 member.
        /// </summary>
        public MediaSize mediaSize;
        public bool waitForOngoing;
        public Int32 autoCloseSeconds;
        public Int32 manualCloseSeconds;
    }

    [Serializable]
    public class MediaActionUpdate
    {
        /// <summary>
        /// The other fields mirror MediaAction's introduceTime, introduceTimeReal, showed,
        /// mediaName and delay, with a "new" prefix; index is the only field without that prefix.
        /// </summary>
        public Int32 index;
        public Int32 newIntroduceTime;
        public Int64 newIntroduceTimeReal;
        public bool newShowed;
        public String newMediaName;
        public Int32 newDelay;
    }

    [Serializable]
    public class EcgAction
    {
        public bool muscularArtefacts;
        public bool electricalArtefacts;
        public double emdOrPea;
        public Int32 extrasystRate;
        public String basicRhythm;
        public String qrs;
        public String extrasyst;
        public Int32 hrData;
        public Int32 severity;
    }


    [Serializable]
    public class PatientDescription
    {
        public String id;  
        public String name;
        public String group;
        public String shortDescription;
        public String introduction;
        public String generalLearningObjectives;
        public String specificLearningObjectives;

        public String bleedingRegion;
        public String bleedingType;

        public String binaryFileName;
        public String useractionFileName;
        public String licenseDescription;
        public String mergeProfileFileNames;
    }


    [Serializable]
    public class ModelControlVariable
    {
        public string name;
        public string postFix;
        public bool hasUnit;
        public bool hasUnitFactor;
    }


    [Serializable]
    public class UnifiedDrugAdministration
    {
        public string drugEvent;
        public string route;
        public double isoDose;

        public string concAndUnitAsRegistered;
        public string doseAndUnitAsRegistered;

        public Int32 capTotalSeconds;
    }


    [Serializable]
    public class DrugAdministration
    {
        public Int32 indexKey;
        public double adminDose;
        public bool slow;
        public bool usingPump;
        public double capTotal;
        public Int32 temperature;
        public bool activatedByRFID;
    }


    [Serializable]
    public class DrugAdminInfo
    {
        public Int32 indexKey;
        public DrugEnum drugId;
        public string drugDisplayName;
        public DrugCategory categoryId;
        public AdminType adminType;
        public Int32 displayDecimals;
        public FocusPictureType picture;
        public UnitValue defaultValue;
        public UnitValue maxValue;
        public UnitValue concentrationValue;
        public string RFID;
        public string tsNote;
        public bool slowDefault;
        public double defaultInfVolumeML;
        public Int32 temperature;
        public double conversionFactorToISO;

        /// <summary>
        /// Returns a new DrugAdminInfo whose three UnitValue fields are each built with new
        /// UnitValue(...) from this object's value, so they are separate objects and not shared
        /// references. All other fields are assigned directly. A field added to the class must also
        /// be added here, or the copy gets that field's default.
        /// </summary>
        public DrugAdminInfo deepCopy()
        {
            return new DrugAdminInfo()
            {
                indexKey = indexKey,
                drugId = drugId,
                drugDisplayName = drugDisplayName,
                categoryId = categoryId,
                adminType = adminType,
                displayDecimals = displayDecimals,
                picture = picture,
                defaultValue = new UnitValue(defaultValue),
                maxValue = new UnitValue(maxValue),
                concentrationValue = new UnitValue(concentrationValue),
                RFID = RFID,
                tsNote = tsNote,

                slowDefault = slowDefault,
                defaultInfVolumeML = defaultInfVolumeML,
                temperature = temperature,

                conversionFactorToISO = conversionFactorToISO
            };
        }
    }


    [Serializable]
    public class InfusionInfo
    {
        public Int32 indexKey;
        public UnitValue rate;
        public UnitValue accDose;
        public bool putOnHold;
        public bool usingPump;
        public double capTotal;
    }


    [Serializable]
    public class NebulizerInfo
    {
        public Int32 indexKey;
        public UnitValue dose;
    }


    [Serializable]
    public class DermalInfo
    {
        public Int32 indexKey;
        public UnitValue dose;
    }


    /// <summary>
    /// Holds three independent category and order-id pairs, named abc, one23 and user, which are
    /// filled separately.
    /// </summary>
    [Serializable]
    public class ProbableEvent
    {
        public string eventName;

        public string abcCategory;
        public Int32 abcOrderId;

        public string one23Category;
        public Int32 one23OrderId;

        public string userCategory;
        public Int32 userOrderId;

        public string docParam;
        public string tag;
        public string route;   // only used for drugs

        public string toggleEvent;
        public string autoEvent;

        public Int32 nrDone;
    }

    [Serializable]
    public class PendingRFID
    {
        public string rfid;
        public bool skipFlowMeasure;
        public Int32 id;
        public bool useTag;
        public int  measuredVolume;
    }

    /// <summary>
    /// Base of StateInfo and, through it, ExtendedStateInfo, which both inherit id and displayName.
    /// </summary>
    [Serializable]
    public class NamedId
    {
        public int id;
        public string displayName;
    }

    [Serializable]
    public class DayLightInfo
    {
        public string name;
        public int bias;
        public int month;
        public int hour;
        public int minute;
        public int dayOfWeek;
        public int day;
    }

    [Serializable]
    public class StateInfo : NamedId
    {
        public bool isActive;
        public string description;
        public bool useInOnTheFly;
    }

    /// <summary>
    /// Adds transition settings, parameter settings and name arrays to StateInfo; each array stays
    /// null until it is assigned.
    /// </summary>
    [Serializable]
    public class ExtendedStateInfo : StateInfo
    {
        public int transitionTime;
        public string transitionTypeEnum;
        public bool setAllOtherParamsToDefault;
        public int defaultNrShocksToEnterState;
        public int defaultShockThreshold;
        public ParameterSettingInfo[] paramsWithValues;
        public string[] mediaShown;
        public string[] vocalSoundsPlayed;
        public string[] handlersStarted;
        public string[] trendsStarted;
    }

    /// <summary>
    /// ipList is a string array, so one item can list several addresses for a single hostName and
    /// port, while txtRecord keeps raw bytes.
    /// </summary>
    [Serializable]
    public class MDNSServiceItemBase
    {
        public string fullName;
        public string hostName;
        public int port;
        public Byte[] txtRecord;
        public string[] ipList;
    }
}
