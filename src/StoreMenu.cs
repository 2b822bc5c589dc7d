/*
 * Store screen for buying weapons with militaryMenu money. Gun selects or deselects a button,
 * tints it and fills the stat texts from the matching Guns asset. AmountVC prices the purchase as
 * slider value times gunCost, and Buy opens a confirm window chosen by that price. Yes adds the
 * amount to the stored weapon with the same name, pays and saves; No closes every window.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreMenu : MonoBehaviour
{
    public Guns ump45;
    public Guns scar;
    public Guns m870;
    public Guns awm;
    public Guns ak12;
    public Guns spas12;
    public Guns m82a1;
    public Guns m249;
    public Guns railGun1;
    public Guns railGun2;

    public Text damage;
    public Text fireRate;
    public Text recoil;
    public Text stun;
    public Text knockBack;
    public Text ammo;
    public Slider slider;
    public Text amount;
    public Text total;
    public Text amountSure;
    public Text totalSure;

    public GameObject sure;
    public GameObject enough;
    public GameObject notEnough;
    public GameObject selectGun;
    public GameObject checkGun;

    public MilitaryMenu militaryMenu;

    /// <summary>
    /// The selected gun button, null when nothing is selected. gunCost is 0 in that state, which
    /// Buy treats as no selection.
    /// </summary>
    private GameObject lastGun;
    private ColorBlock colorBlock;
    private float gunCost;
    private Guns gunAttribute;

    private void Start ()
    {

    }

    /// <summary>
    /// Refresh the Gun Info while other Gun was clicked.
    /// </summary>
    /// <param name="gun"> The clicked gun. </param>
    public void Gun(GameObject gun)
    {
        colorBlock = gun.GetComponent<Button>().colors;
        colorBlock.normalColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        colorBlock.highlightedColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        gun.GetComponent<Button>().colors = colorBlock;

        // The new button is darkened before the previous one is lightened. Clicking the selected
        // gun again therefore leaves it light, which is how a deselected button looks.
        if (lastGun)
        {
            colorBlock = lastGun.GetComponent<Button>().colors;
            colorBlock.normalColor = new Color(0.8f, 0.8f, 0.8f, 1f);
            colorBlock.highlightedColor = new Color(0.8f, 0.8f, 0.8f, 1f);
            lastGun.GetComponent<Button>().colors = colorBlock;
        }
        
        // Example: clicking UMP45 twice selects it and then clears the selection, zeroing the
        // total and showing "---" for every stat.
        if (gun == lastGun)
        {
            gunCost = 0;
            lastGun = null;
            total.text = (slider.value * gunCost).ToString() + "C";

            damage.text = "---";
            fireRate.text = "---";
            recoil.text = "---";
            stun.text = "---";
            knockBack.text = "---";
            ammo.text = "---";
        }
        else
        {
            gunCost = gun.GetComponent<GunInfo>().cost;
            lastGun = gun;
            
            // Example: slider 3 and cost 250 give "750C".
            total.text = (slider.value * gunCost).ToString() + "C";
            
            // Names not listed keep the previous gunAttribute; the two grenade names below use
            // fixed texts instead.
            switch (gun.name)
            {
                case "UMP45":
                    gunAttribute = ump45;
                    break;

                case "Scar":
                    gunAttribute = scar;
                    break;

                case "AWM":
                    gunAttribute = awm;
                    break;

                case "M870":
                    gunAttribute = m870;
                    break;

                case "AK12":
                    gunAttribute = ak12;
                    break;

                case "SPAS12":
                    gunAttribute = spas12;
                    break;

                case "M249":
                    gunAttribute = m249;
                    break;

                case "M82A1":
                    gunAttribute = m82a1;
                    break;

                case "RailGunAssault":
                    gunAttribute = railGun1;
                    break;

                case "RailGunSniper":
                    gunAttribute = railGun2;
                    break;
            }

            if (gun.name == "Grenade")
            {
                damage.text = "3000";
                fireRate.text = "---";
                recoil.text = "---";
                stun.text = "2s";
                knockBack.text = "1s";
                ammo.text = "---";
            }
            else if(gun.name == "InGrenade")
            {
                damage.text = "0";
                fireRate.text = "---";
                recoil.text = "---";
                stun.text = "10s";
                knockBack.text = "---";
                ammo.text = "---";
            }
            else
            {
                // Damage for M870 and SPAS12 is shown times 8, e.g. a damage value of 40 shows as
                // 320.
                if(gun.name == "M870" || gun.name == "SPAS12")
                {
                    damage.text = (gunAttribute.damage * 8).ToString();
                }
                else
                {
                    damage.text = gunAttribute.damage.ToString();
                }
                fireRate.text = gunAttribute.fireRate.ToString() + "s";
                recoil.text = gunAttribute.recoil.ToString();
                stun.text = gunAttribute.lagTime.ToString() + "s";
                knockBack.text = gunAttribute.knockBack.ToString() + "s";
                ammo.text = gunAttribute.ammo.ToString();
            }
        }
    }

    /// <summary>
    /// Slider refresh the amount and total text.
    /// </summary>
    public void AmountVC()
    {
        amount.text = slider.value.ToString();
        total.text = (slider.value * gunCost).ToString() + "C";
    }

    /// <summary>
    /// Sure Window pop up when buy button clicked.
    /// </summary>
    public void Buy()
    {
        sure.SetActive(true);
        // Checked first: with gunCost 0 the selection prompt opens whatever the money.
        if(gunCost == 0)
        {
            selectGun.SetActive(true);
        }
        else if (militaryMenu.money >= slider.value * gunCost)
        {
            enough.SetActive(true);
            amountSure.text = slider.value.ToString();
            totalSure.text = (slider.value * gunCost).ToString();
        }
        else
        {
            notEnough.SetActive(true);
        }
    }

    /// <summary>
    /// Pop up check window, and money too.
    /// </summary>
    public void Yes()
    {
        enough.SetActive(false);
        notEnough.SetActive(false);
        checkGun.SetActive(true);
        for (int i = 0; i < militaryMenu.weaponStored.Length; i++)
        {
            // Every weaponStored entry whose name matches the selected gun gets the amount, so
            // stored names must match the button names.
            if(lastGun.name == militaryMenu.weaponStored[i].name)
            {
                militaryMenu.weaponAmount[i] += (int)slider.value;
            }
        }
        // Money is charged before the slider resets to 1, since both the charge and the added
        // count read slider.value.
        militaryMenu.money -= slider.value * gunCost;
        militaryMenu.moneyV.text = militaryMenu.money.ToString();
        slider.value = 1;
        // The sure window stays open behind checkGun until No closes it.
        militaryMenu.RefreshAndSave();
    }

    /// <summary>
    /// All the window closes.
    /// </summary>
    public void No()
    {
        // Closing every panel here works whichever result Buy or Yes left open.
        enough.SetActive(false);
        notEnough.SetActive(false);
        selectGun.SetActive(false);
        checkGun.SetActive(false);
        sure.SetActive(false);
    }
}
