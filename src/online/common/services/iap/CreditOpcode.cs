/*
 * Represents one credit step of an item transaction. SetParams parses an item definition id and a
 * quantity from exactly two strings. SatisfiesPrerequisites reports whether that parse succeeded.
 * GetItemTxParam turns the parsed values into a parameter object whose change quantity is the
 * quantity as given. Only SetParams assigns these fields, so it must run before the other calls;
 * PostExecute does nothing.
 */
using System;
using online.common.services.itemtx;

namespace online.common.services.iap
{
	public sealed class CreditOpcode : ITransactionOpcode
	{
        public const string Name = "CREDIT";

        private bool _parametersAreCorrect;
        private long _itemdefId;
        private int _quantity;

        public CreditOpcode()
        {
        }

		#region ITransactionOpcode implementation

        public ItemTxParamDTO GetItemTxParam()
        {
            return new ItemTxParamDTO()
            {
                in_ItemDef_id = _itemdefId,
                outChangeQuantity = _quantity
            };
        }

        public void PostExecute()
        {
        }

        public bool SatisfiesPrerequisites()
        {
            return _parametersAreCorrect;
        }

        public bool SetParams(string[] parameters)
        {
            if (parameters == null || parameters.Length != 2) 
            {
                _parametersAreCorrect = false;
                return false;
            }

            try 
            {
                _itemdefId = Convert.ToInt64(parameters[0]);
                // A value such as "3000000000" overflows Int32 and "abc" is not a number, so both
                // end in a false return with the opcode marked invalid.
                _quantity = Convert.ToInt32(parameters[1]);
                _parametersAreCorrect = true;
            } catch (OverflowException) {
                _parametersAreCorrect = false;
                return false;
            } catch (FormatException) {
                _parametersAreCorrect = false;
                return false;
            }
                
            return true;
        }

		#endregion


	}
}
