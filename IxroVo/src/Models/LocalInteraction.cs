using IxroVo.Data;
using SQLite;

namespace IxroVo.Models
{
    /// <summary>
    /// An interaction kept locally until it is uploaded. Page interactions set PageGuid. Custom
    /// interactions set ChannelId and the component fields.
    /// </summary>
    public class LocalInteraction : Entity<LocalInteraction>
    {
        /// <summary>
        /// The SessionGuid unique for this interaction.
        /// </summary>
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// The AppId that was reported by the Rock server at session startup.
        /// </summary>
        public int? AppId { get; set; }

        /// <summary>
        /// The unique page guid for page interactions.
        /// </summary>
        public Guid? PageGuid { get; set; }

        /// <summary>
        /// The unique channel guid for custom interactions.
        /// </summary>
        public Guid? ChannelGuid { get; set; }

        /// <summary>
        /// The identifier used by Rock for this channel.
        /// </summary>
        public int? ChannelId { get; set; }

        /// <summary>
        /// The ComponentName is used for custom interactions.
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// The EntityId of where the component resides.
        /// </summary>
        public int? ComponentEntityId { get; set; }

        /// <summary>
        /// The unique interaction component id for custom interactions.
        /// </summary>
        public int? ComponentId { get; set; }

        /// <summary>
        /// The EntityId of the entity that was interacted with in our Component.
        /// </summary>
        public int? EntityId { get; set; }

        /// <summary>
        /// The DateTime when the interaction occurred.
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// The page's Title or a custom interaction's Name.
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// Only applicable to custom interactions.
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// Only applicable to custom interactions.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// Only applicable to custom interactions.
        /// </summary>
        public int? RelatedEntityTypeId { get; set; }

        /// <summary>
        /// Only applicable to custom interactions.
        /// </summary>
        public int? RelatedEntityId { get; set; }

        /// <summary>
        /// Only applicable to custom interactions.
        /// </summary>
        public string ChannelCustom1 { get; set; }

        /// <summary>
        /// Only applicable to custom interactions.
        /// </summary>
        public string ChannelCustom2 { get; set; }

        /// <summary>
        /// Only applicable to custom interactions.
        /// </summary>
        public string ChannelCustomIndexed1 { get; set; }
    }

    public static class LocalInteractionService
    {
        static readonly Service<LocalInteraction> _service;

        static LocalInteractionService()
        {
            _service = new Service<LocalInteraction>();
        }

        /// <summary>
        /// Removes every interaction recorded in the given session and leaves other sessions' rows
        /// alone.
        /// </summary>
        public static void DeleteAllForSession( Guid sessionGuid )
        {
            _service.Delete( i => i.SessionGuid == sessionGuid );
        }

        public static void Delete( Func<LocalInteraction, bool> predicate )
        {
            _service.Delete( predicate );
        }

        public static IEnumerable<LocalInteraction> All()
        {
            return _service.All();
        }

        /// <summary>
        /// Takes SessionGuid and AppId from the current app state at the time of saving, not when
        /// the page was shown. The timestamp is local time from DateTime.Now, not UTC.
        /// </summary>
        public static void SavePageInteraction( Guid pageGuid, string operation, string summary, string data )
        {
            var item = new LocalInteraction
            {
                SessionGuid = AppState.Current.SessionGuid,
                AppId = AppState.Current.AppId,
                PageGuid = pageGuid,
                DateTime = DateTime.Now,
                Operation = operation,
                Summary = summary,
                Data = data
            };

            Save( item );
        }

        /// <summary>
        /// Unlike page interactions, this sets neither AppId nor PageGuid, and ChannelGuid stays
        /// unset. componentId and entityId may be null.
        /// </summary>
        public static void SaveCustomInteraction( string operation, int channelId, int? componentId, string componentName, int? entityId, string summary, string data )
        {
            var item = new LocalInteraction
            {
                SessionGuid = AppState.Current.SessionGuid,
                ChannelId = channelId,
                ComponentId = componentId,
                ComponentName = componentName,
                EntityId = entityId,
                DateTime = DateTime.Now,
                Operation = operation,
                Summary = summary,
                Data = data
            };

            Save( item );
        }

        /// <summary>
        /// Overwrites any SessionGuid and DateTime already on the interaction with the current
        /// session and the local time now. All other fields are saved as given.
        /// </summary>
        public static void SaveCustomInteraction( LocalInteraction interaction )
        {
            interaction.SessionGuid = AppState.Current.SessionGuid;
            interaction.DateTime = DateTime.Now;

            Save( interaction );
        }

        public static LocalInteraction Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalInteraction Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalInteraction item )
        {
            _service.Save( item );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }
    }
}
