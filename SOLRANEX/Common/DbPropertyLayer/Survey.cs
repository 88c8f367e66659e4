/*
 * Maps a survey: its int id, its title and its creation date.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class Survey
    {
        public virtual DateTime CreateDate { get; set; }
        public virtual int Id { get; set; }
        public virtual string Title { get; set; }
    }
}
