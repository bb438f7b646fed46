/*
 * Represents one debit step of an item transaction. SetParams parses an item definition id and a
 * quantity from exactly two strings. SatisfiesPrerequisites returns whether that parse succeeded.
 * GetItemTxParam builds a parameter object that subtracts the quantity and requires at least that
 * many to be held. Only SetParams sets the fields, so it has to run before the other calls;
 * PostExecute does nothing.
 */
using System;
using online.common.services.itemtx;

namespace online.common.services.iap
{
	public sealed class DebitOpcode : ITransactionOpcode
	{
        public const string Name ="DEBIT";

        public string debugMessage = "Yay!";

        private bool _parametersAreCorrect;
        private long _itemdefId;
        private int _quantity;

        public DebitOpcode()
        {
        }

		#region ITransactionOpcode implementation

        public ItemTxParamDTO GetItemTxParam()
        {
            // For example, debit(12,3) gives outChangeQuantity -3 and needs at least 3 held.
            return new ItemTxParamDTO()
            {
                in_ItemDef_id = _itemdefId,
                outChangeQuantity = -_quantity,
                inMinQuantity = _quantity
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
            // A null array or any other count, such as ["12","3","x"], fails at once without
            // touching the id or quantity fields.
            if (parameters == null || parameters.Length != 2) 
            {
                _parametersAreCorrect = false;
                return false;
            }

            try 
            {
                _itemdefId = Convert.ToInt64(parameters[0]);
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
