// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBallServices.
using System;

namespace FlatRedBall
{
    public static class FlatRedBallServices
    {
        public static Random Random = new Random();
    }
}
