/*
 * Processing contract split into three separate steps: PreProcess, Process and PostProcess.
 */
using UnityEngine;

namespace PRIBEVAN.Storage
{
    public interface IProcess
    {
        void PreProcess();
        void Process();
        void PostProcess();
    }
}
