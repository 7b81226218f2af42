/*
 * Defines the JSON body posted to the GA4 Measurement Protocol. When GA4Core serializes a GA
 * through Newtonsoft.Json, which honours these attributes, the DataMember names become the JSON
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Tracing.GA4.Model
{
    [DataContract]
    class GA
    {
        [DataMember(Name = "client_id")]
        public String WebClientID { get; set; }
        [DataMember(Name = "user_id")]
        public String UserID { get; set; }
        [DataMember(Name = "user_properties")]
        public GAUserProperty UserProperities { get; set; }
        /// <summary>
        /// Starts as an empty list, so Tracing can add its single event directly.
        /// </summary>
        [DataMember(Name = "events")]
        public List<GAEvent> Events { get; set; } = new List<GAEvent>();
    }

    [DataContract]
    class GAEvent
    {

        /// <summary>
        /// Holds the GA4 event name, written under the key "name"; Tracing puts the underscored
        /// name here.
        /// </summary>
        [DataMember(Name = "name")]
        public String EventCategory { get; set; }

        [DataMember(Name = "params")]
        public GAEventParmeter Parmeter { get; set; }
    }

    [DataContract]
    class GAEventParmeter {
        /// <summary>
        /// The event action and label go out under the short keys ea and el.
        /// </summary>
        [DataMember(Name = "ea")]
        public String eventAction;

        [DataMember(Name = "el")]
        public String eventLable;

        [DataMember(Name = "lang")]
        public String language;
        
        [DataMember(Name = "soft_productversion")]
        public String productVersion;

        //标识系统: Windows / MacOS/Androi / iOS 
        [DataMember(Name = "soft_os_version")]
        public String system;

        /// <summary>
        /// 自动这只会话统计，1代表有效会话，若不传默认为1
        /// </summary>
        public String engagement_time_msec = "1";

       
        /// <summary>
        /// Defaults to an empty string, so the key is sent with "" rather than null.
        /// </summary>
        [DataMember(Name = "free_trial_period")]
        public String freeTrialPeriod = "";

        /// <summary>
        /// 注册码（可不传）
        /// </summary>
        [DataMember(Name = "soft_registration_code")]
        public String registrationCode = "";

        [DataMember(Name = "soft_trackversion")]
        public String trackVersion;
    }

    /// <summary>
    /// Country and city each wrap their text in a value object; Tracing leaves UserProperities
    /// null.
    /// </summary>
    class GAUserProperty
    {
        public GVUserPropertyValue country;
        public GVUserPropertyValue city;
    }

    class GVUserPropertyValue {
        public String value;
    }
}
