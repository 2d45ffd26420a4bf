/*
 * Fills one programme's row of the download selection with the programme label and then one grade
 * toggle per chunk status, each cloned from a hidden template under the template's own parent. The
 * caller's function decides whether a grade needs download, given the chunk's grade id and the
 * programme. When no download is needed, the toggle starts on and cannot be switched.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.RemoteContent;

namespace MelvoRio.CantWaitToLearn.DownloadableContent
{
    /// <summary>One programme in the download selection: its label and a toggle per grade.</summary>
    public class ProgrammeDownloadSelectionView : MonoBehaviour
    {
        [SerializeField] private TMP_Text programmeLabel;
        [SerializeField] private GradeDownloadToggleView gradeToggleTemplate;

        public IProgrammeRemoteContentStatus ProgrammeContentStatus { get; private set; }
        public List<GradeDownloadToggleView> GradeToggles { get; } = new List<GradeDownloadToggleView>();

        public void Populate(IProgrammeRemoteContentStatus programmeStatus, Func<string, Programme.Model.Programme, bool> gradeIdInProgrammeNeedsDownload)
        {
            ProgrammeContentStatus = programmeStatus;
            programmeLabel.text = programmeStatus.Programme.Label;
            // The template stays inactive so that only the clones show, and each clone is
            // activated below once it is populated.
            gradeToggleTemplate.gameObject.SetActive(false);
            foreach (var chunkStatus in programmeStatus.ChunkStatuses)
            {
                var gradeId = chunkStatus.Chunk.GradeId;
                var toggle = Instantiate(gradeToggleTemplate, gradeToggleTemplate.transform.parent, false);
                toggle.name = $"grade-toggle-{gradeId}";
                toggle.Populate(chunkStatus, Grade.NumberForId(gradeId).ToString(), gradeIdInProgrammeNeedsDownload(gradeId, programmeStatus.Programme));
                toggle.gameObject.SetActive(true);
                GradeToggles.Add(toggle);
            }
        }
    }
}
