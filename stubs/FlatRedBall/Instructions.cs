// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBall.Instructions - timed
// assignments to a member of an object, run by the engine update once TimeManager.CurrentTime reaches them.
using System.Collections.Generic;
using System.Reflection;

namespace FlatRedBall.Instructions
{
    public abstract class Instruction
    {
        internal double TimeToExecute;
        internal abstract void Execute();
    }

    public class Instruction<T, V> : Instruction
    {
        readonly T target;
        readonly string member;
        readonly V value;

        public Instruction(T target, string member, V value, double timeToExecute)
        {
            this.target = target;
            this.member = member;
            this.value = value;
            TimeToExecute = timeToExecute;
        }

        internal override void Execute()
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            PropertyInfo property = target.GetType().GetProperty(member, flags);
            if (property != null) property.SetValue(target, value);
            else target.GetType().GetField(member, flags).SetValue(target, value);
        }
    }

    public class InstructionList : List<Instruction>
    {
        public void ShiftTime(double time)
        {
            foreach (Instruction instruction in this) instruction.TimeToExecute += time;
        }

        // runs, in time order, every instruction whose time has come
        internal void ExecuteDue(double currentTime)
        {
            while (Count > 0)
            {
                Instruction next = null;
                foreach (Instruction instruction in this)
                    if (instruction.TimeToExecute <= currentTime && (next == null || instruction.TimeToExecute < next.TimeToExecute)) next = instruction;
                if (next == null) return;
                Remove(next);
                next.Execute();
            }
        }
    }

    // while the engine is paused, nothing moves and no instruction runs; unpausing delays the waiting
    // instructions by the time spent paused
    public static class InstructionManager
    {
        static double pausedAt;
        internal static bool IsEnginePaused { get; private set; }

        public static void PauseEngine()
        {
            if (IsEnginePaused) return;
            IsEnginePaused = true;
            pausedAt = TimeManager.CurrentTime;
        }

        public static void UnpauseEngine()
        {
            if (!IsEnginePaused) return;
            IsEnginePaused = false;
            double paused = TimeManager.CurrentTime - pausedAt;
            foreach (PositionedObject managed in FlatRedBallServices.ManagedObjects()) managed.Instructions.ShiftTime(paused);
        }
    }
}
