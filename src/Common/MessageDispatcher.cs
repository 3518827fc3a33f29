/*
 * Attributes that tag message handlers and senders with source and target app types; handlers also
 * carry a message ID that must fit an Int16.
 */
using System;
using UnityEngine;

namespace Common
{
    public class MessageHandlerAttribute : Attribute
    {
        public AppType m_kSourceAppType
        {
            get;
        }

        public AppType m_kTargetAppType
        {
            get;
        }

        public Int16 m_iMessgeID
        {
            get;
        }

        public MessageHandlerAttribute(AppType kSourceAppType, AppType kTargetAppType, Int32 iMessgeID)
        {
            m_kSourceAppType = kSourceAppType;
            m_kTargetAppType = kTargetAppType;
            // An ID above Int16.MaxValue is logged and the property keeps its default 0; e.g.
            // 40000 exceeds 32767, so m_iMessgeID stays 0.
            if (Int16.MaxValue < iMessgeID)
            {
                LoggerLib.Error(this, "Error!");
            }
            else
            {
                m_iMessgeID = (Int16)iMessgeID;
            }
        }
    }

    /// <summary>
    /// Sender counterpart: only the two app types, no message ID.
    /// </summary>
    public class MessageSenderAttribute : Attribute
    {
        public AppType m_kSourceAppType
        {
            get;
        }

        public AppType m_kTargetAppType
        {
            get;
        }
        public MessageSenderAttribute( AppType kSourceAppType, AppType kTargetAppType)
        {
            m_kSourceAppType = kSourceAppType;
            m_kTargetAppType = kTargetAppType;
        }
    }
}
