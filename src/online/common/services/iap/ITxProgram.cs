/*
 * A parser turns a transaction program string into an ordered list of opcodes, each configured
 * from string parameters and yielding an item transaction parameter.
 */
using System.Collections.Generic;
using online.common.services.itemtx;

namespace online.common.services.iap
{
    public interface ITransactionOpcode
    {
        ItemTxParamDTO GetItemTxParam();
        bool SatisfiesPrerequisites();
        void PostExecute();
        bool SetParams(string[] parameters);
    }

    public interface ITxProgramParser
    {
        List<ITransactionOpcode> Parse(string txProgram);
    }
}
