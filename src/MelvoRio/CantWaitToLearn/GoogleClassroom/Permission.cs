namespace MelvoRio.CantWaitToLearn.GoogleClassroom
{
    /// <summary>
    /// Names match the Google Classroom permission strings; keep them exactly as written.
    /// </summary>
    public enum Permission
    {
        /**
         * Enumeration placeholder - no teacher invitation specified. Defaults to
         * TEACHER_ROLE.
         */
        PERMISSION_UNSPECIFIED,
        /**
         * Role type specifying a teacher that can view and modify all classrooms.
         */
        CREATE_COURSE,
    }
}
