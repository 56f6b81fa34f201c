/*
 * Three GameAnalytics enums, each with an Undefined default: resource flow (source or sink),
 * progression status (start, complete, fail) and player gender. Undefined is 0 in every one, so a
 * default-initialized field reads as Undefined rather than as a real value.
 */
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        /// <summary>
        /// The <c>GAResourceFlowType</c> enum has an Undefined default value. All other
        /// values indicate the intended resource flow of a resource transaction.
        /// </summary>
        Undefined = 0,
        Source = 1,
        Sink = 2
    }

    public enum GAProgressionStatus
    {
        /// <summary>
        /// The <c>GAProgressionStatus</c> enum has an Undefined default value. All other
        /// values are used to determine the status of a progression attempt.
        /// </summary>
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3
    }

    public enum GAGender
    {
        /// <summary>
        /// The <c>GAGender</c> enum has an Undefined default value. All other
        /// values give a player's gender.
        /// </summary>
        Undefined,
        /// <summary>
        /// Numbered implicitly: Undefined 0, male 1, female 2.
        /// </summary>
        male,
        female
    }
}
