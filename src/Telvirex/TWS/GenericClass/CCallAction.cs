/*
 * Holds a set of independent yes/no call-control flags as one serializable object, with one
 * private field per flag and a plain get/set property for each, with no checks or side effects.
 * The DataMember attributes make the properties, not the fields, the members written by a
 * data-contract serializer. The reset method clears part of the flags back to false so the same
 * instance can be reused.
 */
using System;
using System.Runtime.Serialization;

namespace Telvirex.TWS.GenericClass
{
    /// <summary>
    /// Both attributes apply: DataContractSerializer uses the DataMember properties, while a
    /// field-based serializer that honours Serializable would write the private fields instead.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CCallAction
    {
        #region FIELDS

        /// <summary>
        /// Every field starts at false on construction, so a new instance has no flag set until a
        /// caller sets one.
        /// </summary>
        private bool _bRelease;                 // Release call
        private bool _bAnswer;                  // Answer for phone call
        private bool _bAnswerWithVideo;         // Answer with video for phone call
        private bool _bHold;                    // Hold
        private bool _bUnHold;                  // Un-Hold
        private bool _bRecover;                 // Recover
        private bool _bTransfer;                // Transfer Call
        private bool _bSwaphold;                // Swap hold
        private bool _bConference;              // Conference
        private bool _bDropConference;          // Drop conference
        private bool _bHoldConference;          // Hold conference
        private bool _bUnholdConference;        // Un-hold conference
        private bool _bCallback;                // Record callback
        private bool _bSingleStepTransfer;      // Record Single Step tranfer
        private bool _bDivertCall;              // For call forwarding
        private bool _bMultiTransfer = false;        // Record for allow copy call for multi transfers to several agents

        #endregion


        #region PROPERTIES

        /// <summary>
        /// EmitDefaultValue = false leaves this member out of the serialized output while it is
        /// false, so only true flags appear; when the member is missing on reading, the field keeps
        /// its default of false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool Release
        {
            set { _bRelease = value; }
            get { return _bRelease; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool Answer
        {
            set { _bAnswer = value; }
            get { return _bAnswer; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool AnswerWithVideo
        {
            set { _bAnswerWithVideo = value; }
            get { return _bAnswerWithVideo; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool Hold
        {
            set { _bHold = value; }
            get { return _bHold; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool UnHold
        {
            set { _bUnHold = value; }
            get { return _bUnHold; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool Recover
        {
            set { _bRecover = value; }
            get { return _bRecover; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool Transfer
        {
            set { _bTransfer = value; }
            get { return _bTransfer; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool Swaphold
        {
            set { _bSwaphold = value; }
            get { return _bSwaphold; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool Conference
        {
            set { _bConference = value; }
            get { return _bConference; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool DropConference
        {
            set { _bDropConference = value; }
            get { return _bDropConference; }
        }
        /// <summary>
        /// This attribute belongs to HoldConference below; the blank line between them does not
        /// change what it applies to.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]

        public bool HoldConference
        {
            set { _bHoldConference = value; }
            get { return _bHoldConference; }
        }
        [DataMember(EmitDefaultValue = false)]

        public bool UnholdConference
        {
            set { _bUnholdConference = value; }
            get { return _bUnholdConference; }
        }
        [DataMember(EmitDefaultValue = false)]

        public bool Callback
        {
            set { _bCallback = value; }
            get { return _bCallback; }
        }
        [DataMember(EmitDefaultValue = false)]
        public bool SingleStepTransfer
        {
            set { _bSingleStepTransfer = value; }
            get { return _bSingleStepTransfer; }
        }
        [DataMember(EmitDefaultValue = false)]

        public bool DivertCall
        {
            set { _bDivertCall = value; }
            get { return _bDivertCall; }
        }

        /// <summary>
        /// Unlike the other flags, this member has no EmitDefaultValue setting, so it is written
        /// even when it is false.
        /// </summary>
        [DataMember]
        public bool MultiTransfer
        {
            set { _bMultiTransfer = value; }
            get { return _bMultiTransfer; }
        }

        #endregion

        /// <summary>
        /// Reset the main call actions to false
        /// </summary>
        public void reset()
        {
            // Only nine flags are cleared here. AnswerWithVideo, DropConference, HoldConference,
            // UnholdConference, SingleStepTransfer, DivertCall and MultiTransfer keep whatever
            // value they had, so a caller that needs them false must set them itself.
            this.Release = false;
            this.Answer = false;
            this.Hold = false;
            this.UnHold = false;
            this.Recover = false;
            this.Transfer = false;
            this.Swaphold = false;
            this.Conference = false;
            this.Callback = false;
        }
    }
}
