/*
 * Serializable wrapper that keeps a student's programme progress as a JSON string in data. Data
 * parses that string on first read and caches the result. Unity's JsonUtility does not serialize
 * the private cache, so after deserialization the cache stays null until Data is read.
 */
using System;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class ProgressDTO : BaseData
    {
        public string studentId;
        public string programmeId;
        public string data;

        private ProgressDataDTO _data;
        
        public ProgressDTO(ProgressDataDTO progressInfo)
        {
            studentId = progressInfo.StudentId;
            programmeId = progressInfo.ProgrammeId;
            Data = progressInfo;
        }
        
        public ProgressDTO(string uuid, string studentId, string programmeId, ProgressDataDTO data)
        {
            this.uuid = uuid;
            this.studentId = studentId;
            this.programmeId = programmeId;
            Data = data;
        }

        public ProgressDataDTO Data
        {
            get
            {
                if (_data == null)
                {
                    _data = JsonUtility.FromJson<ProgressDataDTO>(data);
                }

                return _data;
            }
            set
            {
                // Writing Data keeps the string and the cache in step, but later changes to the
                // returned object do not update data.
                data = JsonUtility.ToJson(value);
                _data = value;
            }
        }
    }
}
