namespace Calrano
{
    public static class Utils
    {
        /// <summary>
        /// Brings an angle in degrees into -180..180, so 350 gives -10 and -270 gives 90.
        /// </summary>
        public static float RemapRotation(float angle)
        {
            angle %= 360f;
            if (angle > 180f)
                angle -= 360f;
            else if (angle < -180f)
                angle += 360f;
            return angle;
        }
    }
}
