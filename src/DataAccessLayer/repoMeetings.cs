/*
 * Stores meetings and their notes through Entity Framework, and keeps Assignment rows in step with
 * notes of type "Action". An Action note is linked to an assignment by project id, assignee id and
 * a WorkName equal to the note text. The assignee is found by matching the note's Responsible to a
 * user name of csAppConfig.CompanyID, ignoring case. Each method opens its own context. The batch
 * methods queue all accepted changes, save them with one SaveChanges at the end, and return
 * (failed count, reasons text, succeeded count), or -1 counts when an exception escapes. New
 * assignments start as "Pending" with Settings.Default.userId as AssignedByID.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using BraraVel.Logic.Enums;
using BraraVel.Logic.Objects;
using BraraVel.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BraraVel.DataAccessLayer
{
    class repoMeetings
    {
        /// <summary>
        /// The ids here are meeting ids. The notes of those meetings are queued for removal along
        /// with the meetings, and one SaveChanges deletes both.
        /// </summary>
        internal static void deleteMeetingRecords(List<int> recIds)
        {
            using (var db = new scheduleClientEntities())
            {
                db.MeetingNote.RemoveRange(db.MeetingNote.Where(r => recIds.Contains(r.MeetingID)).ToList());
                db.Meeting.RemoveRange(db.Meeting.Where(r => recIds.Contains(r.ID)).ToList());
                db.SaveChanges();
            }
        }

        /// <summary>
        /// The ids here are note ids, and the meetings themselves stay in place.
        /// </summary>
        internal static void deleteMeetingNoteRecords(List<int> recIds)
        {
            using (var db = new scheduleClientEntities())
            {
                db.MeetingNote.RemoveRange(db.MeetingNote.Where(r => recIds.Contains(r.ID)).ToList());
                db.SaveChanges();
            }
        }

        /// <summary>
        /// A meeting is returned only when its project belongs to the configured company.
        /// </summary>
        internal static List<Meeting> getMeetingByProjectId(int Id)
        {
            using (var db = new scheduleClientEntities())
            {
                return db.Meeting.Where(r => r.Project.CompanyID == csAppConfig.CompanyID && r.ProjectID == Id)
                                               .OrderBy(r => r.Project.Name).ToList();
            }
        }
        /// <summary>
        /// Results are ordered by project name, then by date within a project. Ids of projects from
        /// other companies are filtered out.
        /// </summary>
        internal static List<Meeting> getMeetingsByProjectIds(List<int> projectIds)
        {
            using (var db = new scheduleClientEntities())
            {
                return db.Meeting
                    .Where(r => r.Project.CompanyID == csAppConfig.CompanyID && projectIds.Contains(r.ProjectID))
    .OrderBy(r => r.Project.Name)
    .ThenBy(r => r.Date)
    .ToList();
            }
        }

        /// <summary>
        /// Returns the notes of one meeting, sorted by text, and only when the meeting's project
        /// belongs to the configured company.
        /// </summary>
        internal static List<MeetingNote> getMeetingNotesByMeetingId(int Id)
        {
            using (var db = new scheduleClientEntities())
            {
                return db.MeetingNote.Where(r => r.Meeting.Project.CompanyID == csAppConfig.CompanyID && r.Meeting.ID == Id)
                                              .OrderBy(r => r.Text).ToList();
            }
        }

        /// <summary>
        /// The duplicate test spans the whole project: the same text and type in any meeting of the
        /// project gives AlreadyExist, whatever meeting id is passed. No responsible is stored and
        /// no assignment is made.
        /// </summary>
        internal static csEnum.DatabaseRecordCreateResult createMeetingNote(string text, string type, int meetingId, DateTime date, int projectId)
        {
            using (var db = new scheduleClientEntities())
            {
                if (db.MeetingNote.Any(r => r.Meeting.ProjectID == projectId && r.Text == text && r.Type == type))
                {
                    return csEnum.DatabaseRecordCreateResult.AlreadyExist;
                }
                db.MeetingNote.Add(new MeetingNote()
                {
                    Text = text,
                    MeetingID = meetingId,
                    Type = type,
                    DueDate = date
                });
                // DueDate keeps the time of day as given. The overload that takes a responsible
                // stores only date.Date.
                db.SaveChanges();
                return csEnum.DatabaseRecordCreateResult.Successful;
            }
        }

        /// <summary>
        /// Returns (some duplicate was skipped, some Action note had no responsible user). Valid notes
        /// are still saved when others are skipped.
        /// </summary>
        internal static (bool, bool) createMeetingNote(List<MeetingNote> notes, int projectId)
        {
            using (var db = new scheduleClientEntities())
            {
                bool duplicateFound = false;
                bool userNotFound = false;
                foreach (var note in notes)
                {
                    // Responsible is matched to a user name of the company ignoring case, and the
                    // stored value becomes the user's own spelling. A name with no match, or none,
                    // becomes null.
                    var name = db.User.Where(r => r.Name.ToLower() == (note.Responsible ?? "").ToLower() && r.CompanyID == csAppConfig.CompanyID)
                        .Select(r => r.Name)
                        .FirstOrDefault();
                    // Only Action notes need a known user. Notes of other types are stored with a
                    // null Responsible when no name matches.
                    if (note.Type == "Action" && string.IsNullOrEmpty(name))
                    {
                        userNotFound = true;
                        continue;
                    }
                    // Unlike the single-note overloads, this duplicate test also compares
                    // Responsible, using the matched name.
                    if (db.MeetingNote.Any(r => r.Meeting.ProjectID == projectId && r.Text == note.Text && r.Type == note.Type && r.Responsible == name))
                    {
                        duplicateFound = true;
                        continue;
                    }
                    note.Responsible = name;
                    db.MeetingNote.Add(note);
                }
                // One save writes every accepted note. Skipped notes were never added, so they are
                // not written.
                db.SaveChanges();
                return (duplicateFound, userNotFound);
            }
        }

        /// <summary>
        /// Adds the note and also a pending assignment for the responsible user, unless one with
        /// the same text already exists in the project. A responsible who is no user of the company
        /// gives Failed, and nothing is saved.
        /// </summary>
        internal static csEnum.DatabaseRecordCreateResult createMeetingNote(string text, string type, string responsible, int meetingId, DateTime date, int projectId)
        {
            using (var db = new scheduleClientEntities())
            {
                if (db.MeetingNote.Any(r => r.Meeting.ProjectID == projectId && r.Text == text && r.Type == type))
                {
                    return csEnum.DatabaseRecordCreateResult.AlreadyExist;
                }
                // The note is queued before the user lookup. If the lookup fails, the method
                // returns before SaveChanges, and the queued note is dropped along with the
                // context.
                db.MeetingNote.Add(new MeetingNote()
                {
                    Text = text,
                    MeetingID = meetingId,
                    Type = type,
                    Responsible = responsible,
                    DueDate = date.Date
                });
                // FirstOrDefault on an int projection gives 0 when no user matches, and 0 is read
                // as not found.
                int assignedToId = db.User.Where(r => r.Name.ToLower() == responsible.ToLower() && r.CompanyID == csAppConfig.CompanyID).Select(r => r.ID).FirstOrDefault();
                if (assignedToId == 0)
                {
                    return csEnum.DatabaseRecordCreateResult.Failed;
                }
                // An assignment with the same assignee, project and text is reused as it is, so a
                // repeated note does not create a second one.
                var existingAssignment = db.Assignment
                   .FirstOrDefault(a => a.AssignedToID == assignedToId && a.ProjectID == projectId && a.WorkName == text);

                if (existingAssignment == null)
                {
                    db.Assignment.Add(new Assignment()
                    {
                        AssignedToID = assignedToId,
                        AssignedByID = Settings.Default.userId,
                        ProjectID = projectId,
                        WorkName = text,
                        Status = "Pending",
                        Deadline = date.Date,
                        CreateDate = DateTime.Now
                    });
                }
                db.SaveChanges();
                return csEnum.DatabaseRecordCreateResult.Successful;
            }
        }

        /// <summary>
        /// Inserts a batch of notes and returns (failed, reasons, inserted). An empty list returns
        /// (0, "", 0) without opening a context. Null entries are counted in neither number.
        /// </summary>
        internal static (int, string, int) meetingNotesInsertRecs(List<MeetingNote> newRecords, int projectId)
        {
            try
            {
                if (newRecords.Count == 0)
                {
                    return (0, "", 0);
                }
                string reasons = "";
                int fail = 0;
                int success = 0;
                using (var db = new scheduleClientEntities())
                {
                    foreach (var data in newRecords)
                    {
                        if (data != null)
                        {
                            // A duplicate here means the same meeting, text, type and responsible.
                            // This is narrower than the project-wide test in createMeetingNote.
                            var existingMeetingNote = db.MeetingNote
                                .FirstOrDefault(r => r.MeetingID == data.MeetingID && r.Text == data.Text && r.Type == data.Type && r.Responsible == data.Responsible);

                            if (existingMeetingNote != null)
                            {
                                fail++;
                                reasons += $"Meeting Note: \"{data.Text}\" (Type: {data.Type}, Responsible: {data.Responsible}) already exists.\n---------------------------------------\n";
                            }
                            else
                            {
                                // An Action note whose assignment already exists, or whose
                                // responsible is no user of the company, is rejected completely,
                                // and the note itself is not inserted either.
                                if (data.Type == "Action")
                                {
                                    // A null Responsible is compared as an empty string, so it
                                    // matches no user and the note is rejected.
                                    int assignedToId = db.User.Where(r => r.Name.ToLower() == (data.Responsible ?? "").ToLower() && r.CompanyID == csAppConfig.CompanyID).Select(r => r.ID).FirstOrDefault();
                                    if (assignedToId == 0)
                                    {
                                        fail++;
                                        reasons += $"Responsible: \"{data.Responsible}\" of \"{data.Text}\" is not a user.\n---------------------------------------\n";
                                        continue;
                                    }
                                    var existingAssignment = db.Assignment
                                       .FirstOrDefault(a => a.AssignedToID == assignedToId && a.ProjectID == projectId && a.WorkName == data.Text);
                                    if (existingAssignment == null)
                                    {
                                        // The deadline takes the note's DueDate as given, without
                                        // dropping a time part as the single-note overload does.
                                        db.Assignment.Add(new Assignment()
                                        {
                                            AssignedToID = assignedToId,
                                            AssignedByID = Settings.Default.userId,
                                            ProjectID = projectId,
                                            WorkName = data.Text,
                                            Status = "Pending",
                                            Deadline = data.DueDate,
                                            CreateDate = DateTime.Now
                                        });
                                    }
                                    else
                                    {
                                        fail++;
                                        reasons += $"Assignment: \"{data.Text}\" (Responsible: {data.Responsible}) already exists.\n---------------------------------------\n";
                                        continue;
                                    }
                                }

                                // Proceed to insert the new meeting note
                                db.MeetingNote.Add(data);
                                // A note is counted as inserted when it is queued. The rows are
                                // written by the single SaveChanges after the loop.
                                success++;
                            }
                        }
                    }
                    db.SaveChanges();
                }
                return (fail, reasons, success);
            }
            catch (Exception ex)
            {
                // Any exception, including one from SaveChanges, gives -1 counts with the
                // exception message as the reasons text.
                return (-1, ex.Message, -1);
            }
        }

        /// <summary>
        /// Updates notes matched by ID and keeps their Action assignments in step. A note fails
        /// when another note in the same meeting already has its text, type and responsible, or
        /// when it is an Action whose responsible is not a user of the company.
        /// </summary>
        internal static (int, string, int) meetingNotesUpdateRecs(List<MeetingNote> updateData, int projectId)
        {
            try
            {
                string reasons = "";
                int fail = 0;
                int success = 0;
                using (var db = new scheduleClientEntities())
                {
                    foreach (var note in updateData)
                    {
                        if (note != null)
                        {
                            var existingRecord = db.MeetingNote
                                .FirstOrDefault(r => r.ID == note.ID);
                            var duplicateRecord = db.MeetingNote
                                .FirstOrDefault(r => r.MeetingID == note.MeetingID && r.Text == note.Text && r.Type == note.Type && r.Responsible == note.Responsible);

                            // The match on the note's own ID is excluded, so saving a note
                            // unchanged does not count as a duplicate.
                            if (duplicateRecord != null && duplicateRecord.ID != note.ID)
                            {
                                fail++;
                                reasons += $"Meeting Note: \"{note.Text}\" (Type: {note.Type}, Responsible: {note.Responsible}) already exists.\n---------------------------------------\n";
                            }
                            else if (note.Type == "Action" && !db.User.Any(r => r.Name.ToLower() == (note.Responsible ?? "").ToLower() && r.CompanyID == csAppConfig.CompanyID))
                            {
                                fail++;
                                reasons += $"Responsible: \"{note.Responsible}\" of \"{note.Text}\" is not a user.\n---------------------------------------\n";
                            }
                            else
                            {
                                // The assignment of the note is found by its values before this edit.
                                string previousText = existingRecord.Text, previousType = existingRecord.Type, previousResponsible = existingRecord.Responsible ?? "";
                                // MeetingID is copied too, so an edit can move the note to another
                                // meeting.
                                existingRecord.MeetingID = note.MeetingID;
                                existingRecord.Text = note.Text;
                                existingRecord.Type = note.Type;
                                existingRecord.Responsible = note.Responsible;
                                existingRecord.DueDate = note.DueDate;

                                if (note.Type == "Action")
                                {
                                    // As in the insert paths, this lookup is limited to users of
                                    // the configured company.
                                    int assignedToId = db.User.Where(r => r.Name.ToLower() == note.Responsible.ToLower() && r.CompanyID == csAppConfig.CompanyID).Select(r => r.ID).FirstOrDefault();
                                    // A previous null responsible is looked up as an empty name,
                                    // which yields 0 when no user has that name.
                                    int previousAssignedToId = db.User.Where(r => r.Name.ToLower() == previousResponsible.ToLower() && r.CompanyID == csAppConfig.CompanyID).Select(r => r.ID).FirstOrDefault();
                                    // The assignment is looked up first by the note's values
                                    // before this edit, then by its new values. A renamed or
                                    // reassigned note therefore updates its assignment instead of
                                    // adding another. For example, text "A" for user X changed to
                                    // "B" for user Y finds the (X, "A") row and rewrites it to (Y,
                                    // "B").
                                    var existingAssignment = db.Assignment
                                       .FirstOrDefault(a => a.ProjectID == projectId && a.AssignedToID == previousAssignedToId && a.WorkName == previousText)
                                       ?? db.Assignment.FirstOrDefault(a => a.ProjectID == projectId && a.AssignedToID == assignedToId && a.WorkName == note.Text);

                                    if (existingAssignment == null)
                                    {
                                        // No assignment exists under either the old or the new
                                        // values, so a fresh Pending one is made for the new
                                        // responsible.
                                        db.Assignment.Add(new Assignment()
                                        {
                                            AssignedToID = assignedToId,
                                            AssignedByID = Settings.Default.userId,
                                            ProjectID = projectId,
                                            WorkName = note.Text,
                                            Status = "Pending",
                                            Deadline = note.DueDate,
                                            CreateDate = DateTime.Now
                                        });
                                    }
                                    else
                                    {
                                        // An existing assignment keeps its status; its deadline,
                                        // text and assignee follow the note.
                                        existingAssignment.Deadline = note.DueDate;
                                        existingAssignment.WorkName = note.Text;
                                        existingAssignment.AssignedToID = assignedToId;
                                    }
                                }
                                else if (previousType == "Action")
                                {
                                    // When a note stops being an Action, the project assignment
                                    // with its previous text is removed, and the note's responsible
                                    // and due date are cleared. The lookup ignores the assignee.
                                    var existingAssignment = db.Assignment
                                       .FirstOrDefault(r => r.ProjectID == projectId && r.WorkName == previousText);
                                    // The responsible and due date are cleared only when such an
                                    // assignment is found. Otherwise the note keeps the values
                                    // just copied from the edit.
                                    if (existingAssignment != null)
                                    {
                                        existingRecord.Responsible = "";
                                        existingRecord.DueDate = null;
                                        db.Assignment.Remove(existingAssignment);
                                    }
                                }

                                success++;
                            }
                        }
                    }
                    // This one call writes every edit, addition and removal of the batch.
                    // Successes were counted as each note was queued.
                    db.SaveChanges();
                }
                return (fail, reasons, success);
            }
            catch
            {
                // Any exception gives -1 counts and an empty reasons text, and the exception
                // message is not returned.
                return (-1, "", -1);
            }
        }


        /// <summary>
        /// Saves a batch of meetings: an ID of -1 adds a new meeting, and any other ID updates the
        /// stored one. An ID with no stored row counts as a failure, and the reasons text is always
        /// empty here.
        /// </summary>
        internal static (int, string, int) updateMeetingRecords(List<Meeting> updateData)
        {
            try
            {
                string reasons = "";
                int noSuchRecordFail = 0;
                int success = 0;
                using (var db = new scheduleClientEntities())
                {
                    foreach (var meeting in updateData)
                    {
                        if (meeting != null)
                        {
                            if (meeting.ID == -1)
                            {
                                db.Meeting.Add(new Meeting()
                                {
                                    Name = meeting.Name,
                                    Date = meeting.Date,
                                    ProjectID = meeting.ProjectID,
                                    Note = meeting.Note
                                });
                                success += 1;
                            }
                            else
                            {
                                var existingRecord = db.Meeting.Where(r => r.ID == meeting.ID).FirstOrDefault();
                                if (existingRecord == null)
                                {
                                    noSuchRecordFail += 1;
                                }
                                else
                                {
                                    existingRecord.Name = meeting.Name;
                                    existingRecord.Date = meeting.Date;
                                    existingRecord.ProjectID = meeting.ProjectID;
                                    existingRecord.Note = meeting.Note;
                                    success += 1;
                                }
                            }
                        }
                    }
                    // New and updated meetings are written together by this single call.
                    db.SaveChanges();
                }
                return (noSuchRecordFail, reasons, success);
            }
            catch
            {
                return (-1, "", -1);
            }
        }
    }
}
