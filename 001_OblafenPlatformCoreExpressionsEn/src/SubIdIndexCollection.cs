/*
 * Holds a serializable, ordered list of integers, inheriting all behavior from Collection<int>.
 */
using System;
using System.Collections.ObjectModel;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    [Serializable]
    public class SubIdIndexCollection : Collection<int>
    {
    }
}
