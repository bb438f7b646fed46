/*
 * Holds empty lobby request and response messages and four Decorator kinds. Each decorator reports
 * a fixed type string and can be built from a decorator's string dictionary by explicit
 * conversion.
 */
using System.Collections.Generic;

namespace online.common.services.cms.lobby
{
    // The lobby CMS messages and decorators; the game has no lobby client, so they carry only
    // what Decorator's conversion needs.

    public class GetLobbiesByNameRequest
    {
    }

    public class GetLobbiesByNameResponse
    {
    }

    public class FullLobbyDto
    {
    }

    public class Image : Decorator
    {
        /// <summary>
        /// The setter discards what it is given, so setting type, for example during
        /// deserialization, never changes the reported "image"; the other three decorators follow
        /// the same pattern.
        /// </summary>
        public override string type { get { return "image"; } set { } }

        public static explicit operator Image(Dictionary<string, string> decoratorJson)
        {
            // Reads nothing from the dictionary; the result is a fresh decorator with only its
            // fixed type.
            return new Image();
        }
    }

    public class Label : Decorator
    {
        public override string type { get { return "label"; } set { } }

        public static explicit operator Label(Dictionary<string, string> decoratorJson)
        {
            return new Label();
        }
    }

    public class Localize : Decorator
    {
        public override string type { get { return "localize"; } set { } }

        public static explicit operator Localize(Dictionary<string, string> decoratorJson)
        {
            return new Localize();
        }
    }

    public class Countdown : Decorator
    {
        public override string type { get { return "countdown"; } set { } }

        public static explicit operator Countdown(Dictionary<string, string> decoratorJson)
        {
            return new Countdown();
        }
    }
}
