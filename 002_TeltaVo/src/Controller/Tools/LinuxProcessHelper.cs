/*
 * Runs a command with root rights on Linux through the first available of pkexec, kdesudo and
 * kdesu, falling back to sudo. Each availability check starts the tool once with a 500 ms timeout
 * and caches the answer in a static nullable field, so later reads start no process.
 * ExecuteLinuxProcessAsRoot uses the same order of preference as the checks.
 */
using System;
using System.Collections.Generic;

namespace TeltaVo.Controller.Tools
{
    public static class LinuxProcessHelper
    {
        public static bool OnlySudoAvailable
        {
            get
            {
                // True only when none of pkexec, kdesudo and kdesu passed its check, which leaves
                // sudo as the helper.
                if (Is_pkexec_available)
                {
                    return false;
                }
                if (Is_kdesudo_available)
                {
                    return false;
                }
                if (Is_kdesu_available)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Null means not yet checked; an Item1 of zero from the check is cached as available, and
        /// any other value is cached as false and never checked again.
        /// </summary>
        private static bool? _pkexec_available = null;
        public static bool Is_pkexec_available
        {
            get
            {
                if (_pkexec_available == null)
                {
                    var ret = LansaRio.Common.executeBlocking("pkexec", "--version", 500);
                    _pkexec_available = ret.Item1 == 0;
                }
                return _pkexec_available ?? false;
            }
        }
        private static bool? _kdesudo_available = null;
        public static bool Is_kdesudo_available
        {
            get
            {
                if (_kdesudo_available == null)
                {
                    var ret = LansaRio.Common.executeBlocking("kdesudo", "--help", 500);
                    _kdesudo_available = ret.Item1 == 0;
                }
                return _kdesudo_available ?? false;
            }
        }
        private static bool? _kdesu_available = null;
        public static bool Is_kdesu_available
        {
            get
            {
                if (_kdesu_available == null)
                {
                    var ret = LansaRio.Common.executeBlocking("kdesu", "--help", 500);
                    _kdesu_available = ret.Item1 == 0;
                }
                return _kdesu_available ?? false;
            }
        }


        /// <summary>
        /// Path and parameters are joined with one space into a single argument string for the
        /// chosen helper, and the full command line is written to the debug log first.
        /// </summary>
        public static Tuple<int,List<String>> ExecuteLinuxProcessAsRoot(string executablePath, string parameters, int timeout = 5000)
        {
            string rootExecutor = "sudo";

            if (Is_pkexec_available)
            {
                rootExecutor = "pkexec";
            }
            else if (Is_kdesudo_available)
            {
                rootExecutor = "kdesudo";
            }
            else if (Is_kdesu_available)
            {
                rootExecutor = "kdesu";
            }
            MainController.writeDebug("LinuxProcessHelper", "Executing command: " + rootExecutor + " " + executablePath + " " + parameters);
            return LansaRio.Common.executeBlocking(rootExecutor, executablePath + " " + parameters, timeout);
        }

    }
}
