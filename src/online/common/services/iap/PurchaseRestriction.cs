/*
 * Describes a purchase limit: a maximum count per period, a replace flag, and a period string
 * whose setter accepts only the four constants or null, storing null as UNRESTRICTED and throwing
 * on anything else.
 */
using System;

namespace online.common.services.iap {

    public class PurchaseRestriction {
        public const string MONTHLY = "MONTHLY";
        public const string WEEKLY = "WEEKLY";
        public const string FOREVER = "FOREVER";
        public const string UNRESTRICTED = "UNRESTRICTED";
        
        /// <summary>
        /// Stays null until RestrictionPeriod is assigned, so the getter can return null even
        /// though the setter never stores it.
        /// </summary>
        private string _period;
        
        public int MaxPurchasesPerPeriod { get; set; }

        public bool ReplaceIfRestricted { get; set; }
        
        public string RestrictionPeriod { 
            get { return _period; }
            set {
                // String equality here is ordinal and case-sensitive, so "weekly" throws an
                // ArgumentException.
                if ( value == WEEKLY 
                     || value == MONTHLY
                     || value == null 
                     || value == FOREVER
                     || value == UNRESTRICTED
                ) {
                    if ( value == null) {
                        _period = UNRESTRICTED;
                    }
                    else {
                        _period = value;
                    }
                }
                else {
                    throw new ArgumentException("Invalid PurchaseRestrictionPeriod value:" + value);
                }
            }
        }
        
        public int? PurchasesThisPeriod { get; set; }
        
        public DateTime? CreatedOn { get; set; }
    }
    
}
