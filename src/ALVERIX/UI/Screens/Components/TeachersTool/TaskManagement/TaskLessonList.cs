/*
 * Extends SelectLessonsList with a nullable start and end date; CreateTaskView reads and writes
 * its task's date range through these two properties.
 */
using System;
using Coffee.UIExtensions;
using Cysharp.Threading.Tasks;
using ALVERIX.UI.Screens.TeachersTool;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;

namespace ALVERIX.UI.Screens.Components.TeachersTool.TaskManagement
{
    public class TaskLessonList : SelectLessonsList
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
