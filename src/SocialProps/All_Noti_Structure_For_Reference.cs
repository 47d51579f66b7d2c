/*
 * Defines event payloads for social data: user info, login state and a friends list. Each Create
 * overload gets an instance from the base's parameterless Create, then fills its single field
 * before returning it.
 */
using ZSocial;
using System.Collections.Generic;

namespace SocialProps
{
    public class UserInfo : ZGameEventBase<UserInfo>
    {
        public ZSocial.UserInfo info;

        public static UserInfo Create(ZSocial.UserInfo info)
        {
            // This resolves to the inherited parameterless factory, not to this overload.
            var eve = Create();
            eve.info = info;
            return eve;
        }
    }

    public class IsLoggedIn : ZGameEventBase<IsLoggedIn>
    {
        public bool isLoggedIn;

        public static IsLoggedIn Create(bool isLoggedIn)
        {
            var eve = Create();
            eve.isLoggedIn = isLoggedIn;
            return eve;
        }
    }
    
    public class Friends : ZGameEventBase<Friends>
    {
        public List<ZSocial.FriendsInfo> list;

        public static Friends Create(List<ZSocial.FriendsInfo> list)
        {
            var eve = Create();
            eve.list = list;
            return eve;
        }
    }
}
