/*
 * Represents an error reply body as a pair of enumerated values, a class and a code, and turns it
 * into bytes. ErrorBase requires each reply body to produce its own byte list. Error meets that by
 * building one application tag per enum through EnumValue and joining the tags' bytes in order.
 * Class and Code can be set through the constructor or the properties. Equality and hashing look
 * only at these two values and also require the exact same runtime type.
 */
using System.Collections.Generic;

namespace BACNet
{
    using System.Linq;

    /// <summary>
    /// Body of an error reply; each subclass writes its own wire encoding.
    /// </summary>
    public abstract class ErrorBase
    {
        /// <summary>
        /// Subclasses define the whole byte layout. Error derives its bytes from GetTags, so that
        /// tag list and GetBytes stay in step.
        /// </summary>
        public abstract List<byte> GetBytes();
    }

    //Error ::= SEQUENCE {
    //    error-class           ENUMERATED,
    //    error-code            ENUMERATED
    //}
    public class Error : ErrorBase
    {
        /// <summary>
        /// Numeric values are the wire values of the error-class enumeration, so they must not be
        /// renumbered.
        /// </summary>
        public enum ClassEnum
        {
            Device = 0,
            Object = 1,
            Property = 2,
            Resources = 3,
            Security = 4,
            Services = 5,
            Vt = 6,
            /// <summary>
            /// Communication is the highest class value here.
            /// </summary>
            Communication = 7
        }

        /// <summary>
        /// Members are listed alphabetically, not by value; each number is the wire code, so adding
        /// or reordering members must keep the explicit values.
        /// </summary>
        public enum CodeEnum
        {
            AbortApduTooLong = 123,
            AbortApplicationExceededReplyTime = 124,
            AbortBufferOverflow = 51,
            AbortInsufficientSecurity = 135,
            AbortInvalidApduInThisState = 52,
            AbortOther = 56,
            AbortOutOfResources = 125,
            AbortPreemptedByHigherPriorityTask = 53,
            AbortProprietary = 55,
            AbortSecurityError = 136,
            AbortSegmentationNotSupported = 54,
            AbortTsmTimeout = 126,
            AbortWindowSizeOutOfRange = 127,
            AccessDenied = 85,
            AddressingError = 115,
            BadDestinationAddress = 86,
            BadDestinationDeviceId = 87,
            BadSignature = 88,
            BadSourceAddress = 89,
            BadTimestamp = 90,
            Busy = 82,
            CannotUseKey = 91,
            CannotVerifyMessageId = 92,
            CharacterSetNotSupported = 41,
            CommunicationDisabled = 83,
            ConfigurationInProgress = 2,
            CorrectKeyRevision = 93,
            CovSubscriptionFailed = 43,
            DatatypeNotSupported = 47,
            DeleteFdtEntryFailed = 120,
            DeviceBusy = 3,
            DestinationDeviceIdRequired = 94,
            DistributeBroadcastFailed = 121,
            DuplicateMessage = 95,
            DuplicateName = 48,
            DuplicateObjectId = 49,
            DynamicCreationNotSupported = 4,
            EncryptionNotConfigured = 96,
            EncryptionRequired = 97,
            FileAccessDenied = 5,
            FileFull = 128,
            InconsistentConfiguration = 129,
            InconsistentObjectType = 130,
            InconsistentParameters = 7,
            InconsistentSelectionCriterion = 8,
            IncorrectKey = 98,
            InternalError = 131,
            InvalidArrayIndex = 42,
            InvalidConfigurationData = 46,
            InvalidDataType = 9,
            InvalidEventState = 73,
            InvalidFileAccessMethod = 10,
            InvalidFileStartPosition = 11,
            InvalidKeyData = 99,
            InvalidParameterDataType = 13,
            InvalidTag = 57,
            InvalidTimeStamp = 14,
            KeyUpdateInProgress = 100,
            ListElementNotFound = 81,
            LogBufferFull = 75,
            LoggedValuePurged = 76,
            MalformedMessage = 101,
            MessageTooLong = 113,
            MissingRequiredParameter = 16,
            NetworkDown = 58,
            NoAlarmConfigured = 74,
            NoObjectsOfSpecifiedType = 17,
            NoPropertySpecified = 77,
            NoSpaceForObject = 18,
            NoSpaceToAddListElement = 19,
            NoSpaceToWriteProperty = 20,
            NoVtSessionsAvailable = 21,
            NotConfigured = 132,
            NotConfiguredForTriggeredLogging = 78,
            NotCovProperty = 44,
            NotKeyServer = 102,
            NotRouterToDnet = 110,
            ObjectDeletionNotPermitted = 23,
            ObjectIdentifierAlreadyExists = 24,
            Other = 0,
            OperationalProblem = 25,
            OptionalFunctionalityNotSupported = 45,
            OutOfMemory = 133,
            ParameterOutOfRange = 80,
            PasswordFailure = 26,
            PropertyIsNotAList = 22,
            PropertyIsNotAnArray = 50,
            ReadAccessDenied = 27,
            ReadBdtFailed = 117,
            ReadFdtFailed = 119,
            RegisterForeignDeviceFailed = 118,
            RejectBufferOverflow = 59,
            RejectInconsistentParameters = 60,
            RejectInvalidParameterDataType = 61,
            RejectInvalidTag = 62,
            RejectMissingRequiredParameter = 63,
            RejectParameterOutOfRange = 64,
            RejectTooManyArguments = 65,
            RejectUndefinedEnumeration = 66,
            RejectUnrecognizedService = 67,
            RejectProprietary = 68,
            RejectOther = 69,
            RouterBusy = 111,
            SecurityError = 114,
            SecurityNotConfigured = 103,
            ServiceRequestDenied = 29,
            SourceSecurityRequired = 104,
            Success = 84,
            Timeout = 30,
            TooManyKeys = 105,
            UnknownAuthenticationType = 106,
            UnknownDevice = 70,
            UnknownFileSize = 122,
            UnknownKey = 107,
            UnknownKeyRevision = 108,
            UnknownNetworkMessage = 112,
            UnknownObject = 31,
            UnknownProperty = 32,
            UnknownSubscription = 79,
            UnknownRoute = 71,
            UnknownSourceMessage = 109,
            UnknownVtClass = 34,
            UnknownVtSession = 35,
            UnsupportedObjectType = 36,
            ValueNotInitialized = 72,
            ValueOutOfRange = 37,
            ValueTooLong = 134,
            VtSessionAlreadyClosed = 38,
            VtSessionTerminationFailure = 39,
            WriteAccessDenied = 40
        }

        /// <summary>
        /// Neither property checks its range. Any integer cast into either enum is kept as given
        /// and handed to EnumValue unchanged when encoding.
        /// </summary>
        public ClassEnum Class { get; set; }
        public CodeEnum Code { get; set; }

        /// <summary>
        /// Parameterless constructor lets the parser fill Class and Code through the object
        /// initializer; both default to 0 (Device, Other).
        /// </summary>
        public Error()
        {
        }

        /// <summary>
        /// Gives the same object as the parameterless constructor followed by setting Class and
        /// then Code.
        /// </summary>
        public Error(ClassEnum eClass, CodeEnum eCode)
        {
            this.Class = eClass;
            this.Code = eCode;
        }

        /// <summary>
        /// Encodes the two application tags back to back, class first, matching the SEQUENCE order
        /// in the comment above.
        /// </summary>
        public override List<byte> GetBytes()
        {
            // Each tag's bytes are appended in tag order. For example, Class = Property (2) with
            // Code = UnknownProperty (32) yields all of the class tag's bytes, followed by all of
            // the code tag's bytes.
            return this.GetTags().SelectMany(tg => tg.GetBytes()).ToList();
        }

        /// <summary>
        /// Order matters: the parser reads tag 0 as the class and tag 1 as the code.
        /// </summary>
        public AppTag[] GetTags()
        {
            // Only the first tag from each ToApplicationTags call is kept, so each enum value adds
            // exactly one tag and the array always has two entries.
            return new AppTag[] {
                                    new EnumValue<ClassEnum>(this.Class).ToApplicationTags().First(),
                                    new EnumValue<CodeEnum>(this.Code).ToApplicationTags().First()
                                };
        }

        /// <summary>
        /// Compares only the two values and assumes the caller passes a non-null Error. The object
        /// overload below makes sure of that before calling in.
        /// </summary>
        protected bool Equals(Error other)
        {
            return Class == other.Class && Code == other.Code;
        }

        public override bool Equals(object obj)
        {
            // A null argument is never equal, which also protects the typed overload from a null
            // dereference.
            if (ReferenceEquals(null, obj)) return false;
            // Same reference returns early without comparing fields.
            if (ReferenceEquals(this, obj)) return true;
            // The types are compared exactly rather than with an is-check. A subclass of Error
            // therefore never equals a plain Error, even with matching values, and this keeps
            // Equals symmetric.
            if (obj.GetType() != this.GetType()) return false;
            // The cast cannot fail here because the type check above has already passed.
            return Equals((Error) obj);
        }

        /// <summary>
        /// Worked example: Class = Property (2) and Code = UnknownProperty (32) give 2 * 397 = 794,
        /// and 794 XOR 32 = 826. Equal errors always produce equal hashes because only Class and
        /// Code are used.
        /// </summary>
        public override int GetHashCode()
        {
            // Unchecked lets the multiplication wrap rather than throw if an unusually large Class
            // value overflows under checked arithmetic. The defined values 0 to 7 stay well within
            // range.
            unchecked {
                // Hash mixes the class and the code so errors that differ in either one usually
                // land in different buckets.
                return ((int) Class*397) ^ (int) Code;
            }
        }
    }
}
