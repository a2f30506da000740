// Stand-in for the platform directory's standard branches (Oblafen.Platform.Core.DOR.TypeLib), not the real platform code.
using System;
using System.Collections.Generic;
using Oblafen.Platform.ApplicationServer;
using Oblafen.Platform.Core.DOR.Interfaces;

namespace Oblafen.Platform.Core.DOR.TypeLib
{
    public static class StandardBranches
    {
        public const string EquipmentHintPath = "CN=Equipment";

        /// <summary>The URL addresses of the directory's top branches whose name is the hint path.</summary>
        public static string[] GetBranchAddresses(ILocalDirectory directory, string hintPath)
        {
            List<string> addresses = new List<string>();
            LocalDirectory local = directory as LocalDirectory;
            if (local != null)
            {
                foreach (INode branch in local.Branches())
                {
                    if (string.Equals(branch.Name(), hintPath, StringComparison.OrdinalIgnoreCase))
                    {
                        addresses.Add(branch.GetUrlAddress());
                    }
                }
            }
            return addresses.ToArray();
        }
    }
}
