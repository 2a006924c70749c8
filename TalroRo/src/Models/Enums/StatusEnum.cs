/*
 * Status codes where negatives are failures, 0 is success, 1 to 14 are progress states, and higher
 * ranges cover argument, network and SQLite database outcomes.
 */
using System;

namespace TalroRo.Models.Enums
{
    public enum StatusEnum
    {
        GeneralProblem = -4,
        Exception = -3,
        Failure = -2,
        Error = -1,
        Success = 0,
        /// <summary>
        /// StatusOk has the same value as Success, so a switch cannot give them separate cases and
        /// ToString may print either name.
        /// </summary>
        StatusOk = Success,
        Initiating = 1,
        Initiated = 2,
        Ready = 3,
        Started = 4,
        Continues = 5,
        PartiallyFinished = 6,
        Finished = 7,
        Cancelled = 8,
        Abandoned = 9,
        Downloading = 10,
        Downloaded = 11,
        Uploading = 12,
        Uploaded = 13,
        PreparingToInsertData = 14,

        /// <summary>
        /// These codes are positive, so a check for values below zero does not count them as
        /// failures.
        /// </summary>
        OperationAlreadyRunning = 69,
        ArgumentNullOrEmptyString = 101,
        ArgumentContainedEmptyList = 102,
        EmptyListReturned = 200,

        UriMustStartWithHttp = 501,
        EmptyResultFromApiQuery = 502,
        SocketConnectionAttemptFailed = 503,
        NetworkCommunicationException = 504,

        SQLiteDbInstanceNotOperational = 700,
        SQLiteDbOperationException = 701,
        SQLiteDbOperationFailed = 702,
        SQliteDocumentAlreadyExists = 703,
        /// <summary>
        /// Three names share 703, so that value cannot be told apart by name once stored or logged.
        /// </summary>
        DocumentNotUnique = SQliteDocumentAlreadyExists,
        StatusRejectedDoubledDocumentName = SQliteDocumentAlreadyExists,
        DbReadError = 704,
        RepoFailed = 705,
        AlreadyAuthorized = 706,

        SQLiteUniqueConstraintBreach = 719,
        SQLiteProductsLikeOnServer = 720,

    }
}
