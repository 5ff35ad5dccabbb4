/*
 * One type holds both a video tag (id, name, type, sort, status) and a video (id, name, type,
 * description, address, sort, status, dates, picture).
 */
using System.Collections.Generic;

namespace TorveRex
{
    public class VideoInfoModel
    {
        public string videoTagId { get; set; }
        public string videoTagName { get; set; }
        public string videoTagType { get; set; }
        public int videoTagSort { get; set; }
        public int videoTagStatus { get; set; }
        /// <summary>
        /// videos holds nested VideoInfoModel items and, unlike TreeViewModel's Children, is not
        /// created here, so it stays null until assigned.
        /// </summary>
        public List<VideoInfoModel> videos { get; set; }
        public string videoId { get; set; }
        public string videoName { get; set; }
        public string videoType { get; set; }
        public string videoDesc { get; set; }
        public string videoUrl { get; set; }
        public int videoSort { get; set; }
        public int videoStatus { get; set; }
        public string createDatetime { get; set; }
        public string updateDatetime { get; set; }
        public string videoPic { get; set; }
    }


}
