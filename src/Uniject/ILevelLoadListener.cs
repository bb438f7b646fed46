/*
 * Registers a parameterless Action with a level-load listener implementation.
 */
using System;

namespace Uniject
{
    public interface ILevelLoadListener {
        void registerListener (Action action);
    }
}
