/*
 * Turns failure reports from the proxy into specific exception types, so callers can catch a
 * locked, outdated, missing, deleted or not-ready building, a rights failure or an unknown command
 * separately. The instance override hands every error to a static routine, which can also be
 * called without a client. The class also parses the user's site-rights text into integer IDs.
 */
using System;
using System.Linq;

namespace BIMProxy
{
    public class ExtendedAppServiceClient : ProxyClient
    {
        public class UnknownCommandException : Exception
        {
            public UnknownCommandException(string s) : base(s)
            {
            }
        }

        public class BuildingNotReadyException : Exception
        {
            public BuildingNotReadyException(string s) : base(s)
            {
            }
        }

        public class BuildingLockedException : Exception
        {
            public BuildingLockedException(string s) : base(s)
            {
            }
        }

        public class BuildingOutdatedException : Exception
        {
            public BuildingOutdatedException(string s) : base(s)
            {
            }
        }

        public class EntityMissingException : Exception
        {
            public EntityMissingException(string s) : base(s)
            {
            }
        }
        public class EntityDeletedException : Exception
        {
            public EntityDeletedException(string s) : base(s)
            {
            }
        }
        public class RightsFailException : Exception
        {
            public RightsFailException(string s) : base(s)
            {
            }
        }

        /// <summary>
        /// Passes the auth string, site-rights ID and optional URL to the base client unchanged.
        /// </summary>
        public ExtendedAppServiceClient(string auth, int siteRightsID, string url = null) : base(auth, siteRightsID, url)
        {
        }

        /// <summary>
        /// Stores the handler by assignment rather than adding to it.
        /// </summary>
        public void SetAllCompleted(EventHandler e)
        {
            AllCompleted = e;
        }

        public override bool HandleServerError(string result, string message)
        {
            return HandleServerErrorCommon(result, message);
        }

        /// <summary>
        /// Splits on spaces and commas and drops empty pieces. For example, " 3, 7 ,12" gives [3,
        /// 7, 12] and an empty string gives an empty array. A non-numeric piece makes Int32.Parse
        /// throw a FormatException.
        /// </summary>
        public int[] GetSiteRights()
        {
            return SiteRightsForUser().Trim().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Int32.Parse(x)).ToArray();
        }

        /// <summary>
        /// Only a result of "InvalidInput" with a known message, or "UnknownCommand", throws. For
        /// example, result "InvalidInput" with message "Outdated" throws BuildingOutdatedException
        /// with the text "Proxy returned failure: InvalidInput, Outdated". Any other pair falls
        /// through and returns false, so this method never returns true.
        /// </summary>
        public static bool HandleServerErrorCommon(string result, string message)
        {
            string errorString = "Proxy returned failure: " + result + ", " + message;
            if (result == "InvalidInput")
            {
                if (message == "BuildingLocked")
                {
                    throw new BuildingLockedException(errorString);
                }
                if (message == "Outdated")
                {
                    throw new BuildingOutdatedException(errorString);
                }
                if (message == "RightsFail")
                {
                    throw new RightsFailException(errorString);
                }
                if (message == "Missing")
                {
                    throw new EntityMissingException(errorString);
                }
                if (message == "Deleted")
                {
                    throw new EntityDeletedException(errorString);
                }
                // Both spellings map to the same not-ready exception.
                if (message == "BuildingIncomplete" || message == "Building not ready")
                {
                    throw new BuildingNotReadyException(errorString);
                }
            }
            else if (result == "UnknownCommand")
            {
                throw new UnknownCommandException(errorString);
            }
            return false;
        }
    }
}
