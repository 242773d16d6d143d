using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Model = RenleDex.Standard.Model;

namespace EventApp.Core.HelperClasses.DialogueHelper
{
    /// <summary>
    /// Helper class for managing and retrieving linked items in a dialogue.
    /// This class provides methods to:
    /// - Get status information of linked entities
    /// - Retrieve linked items from database
    /// - Retrieve linked items from API
    /// </summary>
    public sealed class DialogueLinkedItemHelper
    {
        /// <summary>
        /// Comma delimited participant groups assigned to represented user
        /// </summary>
        readonly string _participantGroups;

        /// <summary>
        /// IANA time zone of the selected event.
        /// </summary>
        readonly string _ianaTimeZone;

        /// <summary>
        /// Participant groups may be null and are normalised to empty, so a user with no groups
        /// still matches entities in the default (empty) group.
        /// </summary>
        public DialogueLinkedItemHelper(string participantGroups, string ianaTimeZone)
        {
            // Null is replaced here so IsEntityBelongsToSameGroup can split the string without a
            // null check.
            _participantGroups = participantGroups ?? string.Empty;
            _ianaTimeZone = ianaTimeZone;
        }

        /// <summary>
        /// Get Entity Id and their module status with each Id.
        /// </summary>
        /// <param name="entities"></param>
        /// <returns>Entity List containing Id and statuses</returns>
        public List<EntityInfo> GetAllLinkedEntitiesStatus(List<RenleDex.Standard.Model.NotificationLinkedItems> entities)
        {
            // Builds one entry per input item, in input order; an empty input gives an empty list,
            // and duplicates are kept.
            List<EntityInfo> list = new List<EntityInfo>();

            foreach (var item in entities)
            {
                var entityInfo = new EntityInfo
                {
                    Id = item.EntityId,
                    EntityType = item.Type,
                    EntityStatus = GetEntityStatus(item.EntityId, item.Type),
                };
                list.Add(entityInfo);
            }
            return list;
        }

        /// <summary>
        /// Get the linked items(Programs/CustomCategories) for a dialogue from database.
        /// </summary>
        /// <param name="entities"></param>
        /// <returns>Entity List</returns>
        public List<DialogueLinkedItemModel> GetLinkedItemsFromDB(List<RenleDex.Standard.Model.NotificationLinkedItems> entities)
        {
            var list = new List<DialogueLinkedItemModel>();

            foreach (var item in entities)
            {
                // Get Program
                if (item.Type is Model.EntityType.Program)
                {
                    // Items whose entity is missing locally or belongs to another group are
                    // dropped, so the result can be shorter than the input.
                    ProgramItems? program = GetProgramById(item.EntityId);
                    // Load only the entities that exist and belonging to the same participant group
                    if (program is not null && IsEntityBelongsToSameGroup(entityGroup: program.ParticipantstringGroups))
                    {
                        DialogueLinkedItemModel dialogueLinkedItemModel = GetModel(program);

                        list.Add(dialogueLinkedItemModel);
                    }
                }
                // Get Custom Category
                else if (item.Type is Model.EntityType.CustomCategory)
                {
                    // Any type other than Program or CustomCategory is skipped here, while
                    // GetEntityStatus treats every non-Program type as a custom category.
                    CustomCategoryItem? customCategory = GetCustomCategoryById(item.EntityId);
                    // Load only the entities that exist and belonging to the same participant group
                    if (customCategory is not null && IsEntityBelongsToSameGroup(entityGroup: customCategory.ParticipantstringGroups))
                    {
                        DialogueLinkedItemModel dialogueLinkedItemModel = GetModel(customCategory);

                        list.Add(dialogueLinkedItemModel);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Get the linked items(Programs/CustomCategories) for a dialogue from API.
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="eventId"></param>
        /// <param name="entitiesInfo">Entity Info List</param>
        /// <returns>Entity List</returns>
        public async Task<List<DialogueLinkedItemModel>> GetLinkedItemsFromAPI(string authToken, int eventId, List<EntityInfo> entitiesInfo)
        {
            // Load the list of programs.
            IEnumerable<EntityInfo>? programInfo = entitiesInfo.Where(x => x.EntityType == Model.EntityType.Program);

            // The This will either fetch or use the list.
            List<ProgramItems> programs;
            // Linked Program Exists
            if (programInfo is not null && programInfo.Any())
            {
                // One of the entity not exists
                if (programInfo.Any(x => x.EntityStatus is EntityStatus.NotExists))
                {
                    // Fetch list of programs
                    programs = await FetchProgramsFromAPI(authToken, eventId);
                }
                else// All items exists
                {
                    // Load list of programs
                    programs = GetProgramsFromDB(eventId);
                }
            }
            else// Load empty list
            {
                // No Program Exists
                programs = [];
            }

            // Load the list of custom categories.
            IEnumerable<EntityInfo>? customCateogoriesInfo = entitiesInfo.Where(x => x.EntityType == Model.EntityType.CustomCategory);

            // The This will either fetch or use the list.
            List<CustomCategoryItem> customCategories;
            // Linked Custom Category Exists
            if (customCateogoriesInfo is not null && customCateogoriesInfo.Any())
            {
                // One of the entity not exists
                if (customCateogoriesInfo.Any(x => x.EntityStatus is EntityStatus.NotExists))
                {
                    // Fetch list of custom categories
                    customCategories = await FetchCustomCategoriesFromAPI(authToken, eventId);
                }
                else// All items exists
                {
                    // Load list of custom categories
                    customCategories = GetCustomCategoriesFromDB(eventId);
                }
            }
            else// Load empty list
            {
                // No Custom Category Exists
                customCategories = [];
            }

            // Each type's list is loaded once before this loop, so the API is called at most once
            // per type, not once per entity.
            var entityList = new List<DialogueLinkedItemModel>();

            // Load linked modules information.
            foreach (EntityInfo entity in entitiesInfo)
            {
                // Linked program
                if (entity.EntityType is Model.EntityType.Program)
                {
                    // Group filtering has already been applied to the fetched or loaded list, so a
                    // missing match means the entity does not exist or belongs to another group.
                    ProgramItems? linkedProgram = programs.FirstOrDefault(x => x.Id == entity.Id);

                    // Load only the entities that exist and belonging to the same participant group
                    if (linkedProgram is not null)
                    {
                        DialogueLinkedItemModel dialogueLinkedItemModel = GetModel(linkedProgram);

                        entityList.Add(dialogueLinkedItemModel);
                    }
                }
                // Linked custom category
                else
                {
                    // Every non-Program entity is looked up among custom categories; an id
                    // matching no item is silently skipped.
                    CustomCategoryItem? linkedcustomCategory = customCategories.FirstOrDefault(x => x.Id == entity.Id);

                    // Load only the entities that exist and belonging to the same participant group
                    if (linkedcustomCategory is not null)
                    {
                        DialogueLinkedItemModel dialogueLinkedItemModel = GetModel(linkedcustomCategory);
                        entityList.Add(dialogueLinkedItemModel);
                    }
                }
            }
            return entityList;
        }

        // Get EntityStatus By EntityId and EntityType
        EntityStatus GetEntityStatus(int entityId, Model.EntityType type)
        {
            // Returns NotExists before checking groups, so a missing entity is never reported as
            // DifferentGroup.
            string entityGroup;
            // Get participant groups based on entity type
            if (type is Model.EntityType.Program)
            {
                ProgramItems? program = GetProgramById(entityId);
                if (program is null)
                {
                    return EntityStatus.NotExists;
                }
                entityGroup = program.ParticipantstringGroups;
            }
            else //CustomCategory
            {
                CustomCategoryItem? customCategory = GetCustomCategoryById(entityId);
                if (customCategory is null)
                {
                    return EntityStatus.NotExists;
                }
                entityGroup = customCategory.ParticipantstringGroups;
            }

            // Group membership is checked only after the entity is found locally.
            if (!IsEntityBelongsToSameGroup(entityGroup))
            {
                return EntityStatus.DifferentGroup;
            }

            return EntityStatus.Exists;
        }

        /// <summary>
        /// True when the entity's comma-separated groups share at least one value with the user's
        /// groups plus the empty default group. For example, user "A,B" and entity "B,C" match on
        /// "B", and entity "" matches every user. Values are compared exactly, so spaces around
        /// commas prevent a match.
        /// </summary>
        bool IsEntityBelongsToSameGroup(string entityGroup)
        {
            // Load user's participant groups as a list
            List<string> userGroups = _participantGroups.Split(',').ToList();

            // Ensure empty string (representing 'default group') is included
            if (!userGroups.Contains(string.Empty))
            {
                userGroups.Add(string.Empty);
            }

            // Split entity's participant groups by comma
            IEnumerable<string> commonGroups = entityGroup.Split(",").ToList().Intersect(userGroups);

            // Intersect never returns null, so this is effectively Any().
            return commonGroups?.Any() ?? false;
        }

        // Get program by Id.
        ProgramItems? GetProgramById(int entityId)
        {
            // The second argument is passed as 0; its meaning is set by ProgramSQLClient.
            return ProgramSQLClient.GetInstance(Util.DBManagerParams).GetItemFromProgramList(entityId, 0);
        }

        // Get Custom Category by Id.
        CustomCategoryItem? GetCustomCategoryById(int entityId)
        {
            return CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetItemFromCustomCategoryList(entityId);
        }

        // Converts a ProgramItem to a DialogueLinkedItemModel for representation in UI
        DialogueLinkedItemModel GetModel(ProgramItems program)
        {
            return new DialogueLinkedItemModel()
            {
                EntityId = program.Id,
                Title = program.Title,
                HideEndTimeDuration = program.HideEndTimeDuration,
                StartDate = program.StartDate,
                EndDate = program.EndDate,
                ImageUrl = program.MainMediaUrl,
                EntityType = Model.EntityType.Program,
                IanaTimeZone = _ianaTimeZone
            };
        }

        // Converts a CustomCategoryItem to a DialogueLinkedItemModel for representation in UI
        DialogueLinkedItemModel GetModel(CustomCategoryItem customCategory)
        {
            // Custom categories have no dates and are given no time zone; only programs carry
            // IanaTimeZone.
            return new DialogueLinkedItemModel()
            {
                EntityId = customCategory.Id,
                Title = customCategory.Name,
                ImageUrl = customCategory.IconUrl,
                EntityType = Model.EntityType.CustomCategory
            };
        }

        // Fetch the list of custom categories from API.
        async Task<List<CustomCategoryItem>> FetchCustomCategoriesFromAPI(string AuthToken, int eventId)
        {
            // The API list is filtered to the user's participant groups with the same group string
            // that the database queries use.
            return (await CustomCategoryAPI.GetInstance(Util.DBManagerParams).GetCustomCategories(AuthToken, eventId.ToString()))
                                    .FilterListForParticipantGroups(_participantGroups);
        }

        // Fetch the list of programs from API.
        async Task<List<ProgramItems>> FetchProgramsFromAPI(string AuthToken, int eventId)
        {
            return (await ProgramsAPI.GetInstance(Util.DBManagerParams).GetPrograms(AuthToken, eventId.ToString()))
                                            .FilterListForParticipantGroups(_participantGroups);
        }

        //Custom Category items with participants
        List<CustomCategoryItem> GetCustomCategoriesFromDB(int eventId)
        {
            return CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroups(eventId, _participantGroups);
        }

        //Program items with participants
        List<ProgramItems> GetProgramsFromDB(int eventId)
        {
            return ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramListWithParticipantGroups(eventId, _participantGroups);
        }
    }

    /// <summary>
    /// Struct that holds entity information including ID and status.
    /// </summary>
    public struct EntityInfo
    {
        /// <summary>
        /// Id of the linked entity; it is unique only together with EntityType.
        /// </summary>
        public int Id { get; set; }
        public Model.EntityType EntityType { get; set; }
        /// <summary>
        /// Status is worked out from the local database when the struct is built; later fetches do
        /// not update it.
        /// </summary>
        public EntityStatus EntityStatus { get; set; }
    }

}
