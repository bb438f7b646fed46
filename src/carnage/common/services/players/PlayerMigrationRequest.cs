/*
 * Migrates a player's inventory blob, three currency balances, social id, creation date and
 * country code. Unlike its neighbours, the route has no RhAuthenticated attribute. The response
 * returns the new account's user id, secret and salt.
 */
using System;
using System.ComponentModel;
using System.Xml.Schema;
using common;
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/migrate", "POST")]
    public class PlayerMigrationRequest
    {
        public string inventoryBlob { get; set; }
        public long softCurrency { get; set; }
        public long premiumCurrency { get; set; }
        public long pvpCurrency { get; set; }
        public string socialID { get; set; }
        public DateTime dateCreated { get; set; }
        public string countryCode { get; set; }
    }

    public class PlayerMigrationResponse
    {
        /// <summary>
        /// DefaultValue only records true as the default for serializers that read it. The property
        /// itself still starts out false.
        /// </summary>
        [DefaultValue(true)]
        public bool successful { get; set; }
        public string newAccountSecret { get; set; }
        public string newUserId { get; set; }
        public string newSalt { get; set; }
    }
}
